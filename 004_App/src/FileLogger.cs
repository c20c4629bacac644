/*
 * Appends timestamped lines to one of four log files. The constructor makes sure the primary and
 * secondary files exist, while the extra and synced files are created on first use. WriteEntry
 * opens the file for appending and writes the local time, a separator and the message. It then
 * flushes and closes the file. Failures are printed to the console and not thrown. Only LogSynced
 * takes a lock.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Forms;

public sealed class FileLogger
{
	public FileLogger(string primaryPath, string secondaryPath, string extraPath, string syncedPath)
	{
		this.primaryPath = primaryPath;
		this.secondaryPath = secondaryPath;
		this.extraPath = extraPath;
		this.syncedPath = syncedPath;
		if (!File.Exists(this.primaryPath))
		{
			new FileStream(this.primaryPath, FileMode.CreateNew, FileAccess.Write).Close();
		}
		if (!File.Exists(this.secondaryPath))
		{
			new FileStream(this.secondaryPath, FileMode.CreateNew, FileAccess.Write).Close();
		}
	}

	private void WriteEntry(string message, string path)
	{
		try
		{
			StreamWriter streamWriter = new StreamWriter(path, true);
			streamWriter.WriteLine(DateTime.Now.ToString() + StringTable.GetString(786501450) + message);
			streamWriter.Flush();
			streamWriter.Close();
		}
		catch (Exception ex)
		{
			System.Console.WriteLine(StringTable.GetString(786497652) + ex?.ToString());
		}
	}

	public void LogStartup()
	{
		// Writes the product name and version from the Windows Forms Application class to both the
		// primary and the secondary log.
		string message = StringTable.GetString(786497640) + Application.ProductName + StringTable.GetString(786498451) + Application.ProductVersion;
		this.LogPrimary(message);
		this.LogSecondary(message);
	}

	public void LogPrimary(string message)
	{
		this.WriteEntry(message, this.primaryPath);
	}

	public void LogSecondary(string message)
	{
		this.WriteEntry(message, this.secondaryPath);
	}

	public void LogExtra(string message)
	{
		if (!File.Exists(this.extraPath))
		{
			new FileStream(this.extraPath, (File.Exists(this.extraPath) ? FileMode.Truncate : FileMode.CreateNew), FileAccess.Write).Close();
		}
		this.WriteEntry(message, this.extraPath);
	}

	public void LogSynced(string message)
	{
		// The lock covers both the existence check and the append, so concurrent LogSynced calls
		// write one at a time.
		lock (this.syncRoot)
		{
			if (!File.Exists(this.syncedPath))
			{
				FileStream fileStream = new FileStream(this.syncedPath, (File.Exists(this.syncedPath) ? FileMode.Truncate : FileMode.CreateNew), FileAccess.Write);
				fileStream.Flush();
				fileStream.Close();
			}
			this.WriteEntry(message, this.syncedPath);
		}
	}

	private string primaryPath;

	private string secondaryPath;

	private string extraPath;

	private string syncedPath;

	private readonly object syncRoot = new object();
}
