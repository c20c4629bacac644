/*
 * Resolves the per-user or machine-wide data folders for a company and product, and exposes the
 * file and folder locations the program uses as public fields. The constructor does all the work
 * in a fixed order: it creates the Work_ root, extracts embedded resources when the Log and
 * ConvertLog folders are first created, and extracts an XML config if it is absent. It then
 * creates the log and report folders, purges their old files and computes the file paths. Apart
 * from the folders and extracted resources, the FileInfo fields are only paths and may not exist
 * yet.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

public sealed class AppDataPaths
{
    public FileInfo DataFile;
    public FileInfo BackupFile;
    public FileInfo IndexFile;
    public FileInfo ReadmeFile;
    public FileInfo HelpFile;
    public FileInfo ArchiveFile;
    public FileInfo StartupLogFile;
    public FileInfo SessionLogFile;
    public DirectoryInfo TempDirectory;
    public DirectoryInfo WorkDirectory;
    public DirectoryInfo LogDirectory;
    public DirectoryInfo ReportDirectory;

    private string productPath = string.Empty;
    private string rootPath = string.Empty;

    public AppDataPaths(string strCompany, string strProduct, bool isPublic = false)
    {
        string path = isPublic ? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) :
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        productPath = path + Path.DirectorySeparatorChar + strCompany + Path.DirectorySeparatorChar + strProduct + Path.DirectorySeparatorChar;

        rootPath = productPath + "Work_" + Path.DirectorySeparatorChar;

        DirectoryInfo dataDIR = new DirectoryInfo(rootPath);

        if (!Directory.Exists(dataDIR.FullName))
            Directory.CreateDirectory(dataDIR.FullName);

        // Must run before WorkDirectory and TempDirectory are assigned, so those Log and
        // ConvertLog folders already exist; extraction only happens when one of them is newly
        // created.
        TransWebExecutorConfigCheck(rootPath);

        TrustManagerConfigCheck(rootPath);

        this.WorkDirectory = new DirectoryInfo(rootPath + Path.DirectorySeparatorChar + "Log");

        this.TempDirectory = new DirectoryInfo(rootPath + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar + "ConvertLog");

        this.LogDirectory = new DirectoryInfo(rootPath + Path.DirectorySeparatorChar + StringTable.GetString(786500575));

        if (!Directory.Exists(LogDirectory.FullName))
            Directory.CreateDirectory(LogDirectory.FullName);

        this.ReportDirectory = new DirectoryInfo(rootPath + Path.DirectorySeparatorChar + StringTable.GetString(786500554));

        if (!Directory.Exists(ReportDirectory.FullName))
            Directory.CreateDirectory(ReportDirectory.FullName);

        // Runs only after both folders are sure to exist, since Directory.GetFiles throws on a
        // missing folder; files older than two months are deleted.
        LogFileIntegrity(ReportDirectory.FullName, 2);
        LogFileIntegrity(LogDirectory.FullName, 2);

        this.DataFile = new FileInfo(rootPath + Path.DirectorySeparatorChar + "TlvViewer.log");

        this.IndexFile = new FileInfo(rootPath + Path.DirectorySeparatorChar + "GroupsTemplate.xml");

        this.ReadmeFile = new FileInfo(rootPath + Path.DirectorySeparatorChar + StringTable.GetString(786500374));

        // Log names come from the process start time, so every instance of this class in one
        // process targets the same startup and session files.
        this.StartupLogFile = new FileInfo(LogDirectory.ToString() + Path.DirectorySeparatorChar + GetStartupLogFileName());

        this.SessionLogFile = new FileInfo(ReportDirectory.ToString() + Path.DirectorySeparatorChar + GetSessionLogFileName());

        this.ArchiveFile = new FileInfo(rootPath + Path.DirectorySeparatorChar + StringTable.GetString(786500358));

        this.HelpFile = new FileInfo(rootPath + Path.DirectorySeparatorChar + StringTable.GetString(786500400));
    }

    public string GetRootPath()
    {
        return rootPath;
    }

    /// <summary>
    /// Only replaces the stored string; the FileInfo and DirectoryInfo fields already built by the
    /// constructor keep pointing at the old root.
    /// </summary>
    public void SetRootPath(string strOut)
    {
        this.rootPath = strOut;
    }

    private void TrustManagerConfigCheck(string strServicePath)
    {
        if (!string.IsNullOrEmpty(strServicePath))
        {
            XmlConfigCheck(StringTable.GetString(786500442), strServicePath);
        }
    }

    /// <summary>
    /// Deletes files directly in strTargetPath, not in subfolders, whose creation time is more than
    /// iOverPeriod months before now; with 2, a file created two months and a day ago goes and one
    /// created yesterday stays.
    /// </summary>
    private static void LogFileIntegrity(string strTargetPath, int iOverPeriod)
    {
        foreach (string file in Directory.GetFiles(strTargetPath))
        {
            FileInfo f = new FileInfo(file);
            DateTime criteriaDay = DateTime.Now.AddMonths(-iOverPeriod);

            if (f.CreationTime < criteriaDay)
                f.Delete();
        }
    }

    /// <summary>
    /// Extracts an embedded XML resource into strFolder only when the target file is missing, so an
    /// existing file is never overwritten; strFolder is joined without a separator and must already
    /// end with one. Failures are rethrown as a plain Exception carrying the original text and the
    /// file name.
    /// </summary>
    private void XmlResourceCheck(string strResName, string strFileName, string strFolder)
    {
        try
        {
            string strName = strFileName + StringTable.GetString(786500427);
            string strFileOut = strFolder + strName;
            string strRes = string.Format(StringTable.GetString(786500416), strResName);
            FileInfo fileInfo = new FileInfo(strFileOut);

            if (!string.IsNullOrEmpty(strFileName))
            {
                if (!fileInfo.Exists)
                    CreateXmlResourceFile(strRes, strFileOut);

                fileInfo.Refresh();
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.ToString() + StringTable.GetString(786500250) + strFileName);
        }
    }

    private void XmlConfigCheck(string strName, string strFolder)
    {
        XmlResourceCheck(strName, strName, strFolder);
    }

    /// <summary>
    /// Builds the output path from rootPath, strSubFolder and strName and the resource name from
    /// strResFolder, strName and strExtension, then copies the resource out only if that file is
    /// missing; an empty strName skips extraction.
    /// </summary>
    private void FileResourceCheck(string strName, string strExtension, string strResFolder, string strCategory, string strSubFolder)
    {
        string strFileName = strName + StringTable.GetString(786500259) + strExtension;
        string strFileOut = rootPath + Path.DirectorySeparatorChar + strSubFolder + strFileName;
        string strRes = string.Format(StringTable.GetString(786500315), strResFolder, strName, strExtension);
        FileInfo fileInfo = new FileInfo(strFileOut);

        if (!string.IsNullOrEmpty(strName))
        {
            if (!fileInfo.Exists)
                CreateFileResourceFile(strRes, strFileOut);

            fileInfo.Refresh();
        }
    }

    private void CreateXmlResourceFile(string strRes, string strFileOut)
    {
        Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(strRes);
        XmlDocument doc = new XmlDocument();
        // Disabling the resolver keeps loading from fetching external DTDs or entities referenced
        // by the embedded XML.
        doc.XmlResolver = null;
        doc.Load(stream);
        doc.Save(strFileOut);
        stream.Close();
    }

    private void CreateFileResourceFile(string strRes, string strFileOut)
    {
        Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(strRes);
        FileStream fileStream = new FileStream(strFileOut, FileMode.Create, FileAccess.Write);
        byte[] byteData = new byte[stream.Length];
        stream.Read(byteData, 0, byteData.Length);
        fileStream.Write(byteData, 0, byteData.Length);
        fileStream.Close();
        stream.Close();
    }

    private void TransWebExecutorConfigCheck(string strOut)
    {
        string strLogPath = strOut + Path.DirectorySeparatorChar + "Log";
        string strConvertLogPath = strLogPath + Path.DirectorySeparatorChar + "ConvertLog";

        // CreateDirectorys returns false only when it had to create the folder, so the three
        // resource files are extracted on first run; if they are later deleted while Log remains,
        // they are not restored.
        if (!CreateDirectorys(strLogPath))
        {
            FileResourceCheck(StringTable.GetString(786500125), StringTable.GetString(786500112), StringTable.GetString(786500102), StringTable.GetString(786500139), StringTable.GetString(786500173));
            FileResourceCheck(StringTable.GetString(786500221), StringTable.GetString(786500112), StringTable.GetString(786500102), StringTable.GetString(786500139), StringTable.GetString(786500173));
            FileResourceCheck(StringTable.GetString(786500208), StringTable.GetString(786500112), StringTable.GetString(786500102), StringTable.GetString(786500139), StringTable.GetString(786500173));
        }

        if (!CreateDirectorys(strConvertLogPath))
        {
            string strFileName = StringTable.GetString(786500195) + StringTable.GetString(786500259) + StringTable.GetString(786501013);
            // This inline variant of FileResourceCheck extracts one file, with its own subfolder
            // and resource strings, the first time ConvertLog is created.
            string strFileOut = strOut + Path.DirectorySeparatorChar + StringTable.GetString(786501003) + strFileName;
            string strRes = string.Format(StringTable.GetString(786500315), StringTable.GetString(786501042), StringTable.GetString(786501070), StringTable.GetString(786501013));
            FileInfo fileInfo = new FileInfo(strFileOut);

            if (!fileInfo.Exists)
                CreateFileResourceFile(strRes, strFileOut);

            fileInfo.Refresh();
        }
    }

    /// <summary>
    /// Returns true when the folder already existed and false after creating it; callers read false
    /// as a first run.
    /// </summary>
    private bool CreateDirectorys(string strDirPath)
    {
        if (!Directory.Exists(strDirPath))
        {
            Directory.CreateDirectory(strDirPath);
            return false;
        }
        
        return true;
    }

    #region file

    /// <summary>
    /// Formats the process start time twice with two format strings around a separator; repeated
    /// calls in one process return the same name because the current time is never read.
    /// </summary>
    private static string GetStartupLogFileName()
    {
        return StringTable.GetString(786501115) + Process.GetCurrentProcess().StartTime.ToString(StringTable.GetString(786501097)) + StringTable.GetString(786500890) + Process.GetCurrentProcess().StartTime.ToString(StringTable.GetString(786500882)) + StringTable.GetString(786500867);
    }

    private static string GetSessionLogFileName()
    {
        return StringTable.GetString(786500920) + Process.GetCurrentProcess().StartTime.ToString(StringTable.GetString(786501097)) + StringTable.GetString(786500890) + Process.GetCurrentProcess().StartTime.ToString(StringTable.GetString(786500882)) + StringTable.GetString(786500867);
    }

    #endregion
}
