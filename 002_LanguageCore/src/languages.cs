/*
 * Reads the list of language names from an XML resource embedded in the running assembly and
 * returns them as a string array.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;

namespace LanguageCore
{
	/// <summary>
	/// Translation interface
	/// </summary>
	public class Languages
	{
		// list the available languages from the embedded languages.xml
		public static string[] languages()
		{
            System.IO.Stream stream = null;
			try
			{
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                string[] res = assembly.GetManifestResourceNames();
                foreach (string resourceName in res)
                {
                    Console.WriteLine(resourceName);
                }
                stream = assembly.GetManifestResourceStream("LanguageCore.languages.xml");
                if (stream == null)
                {
                    throw new Exception("Could not locate embedded resource 'languages.xml' in assembly ");
                }
			}
			catch(Exception ee)
			{
                // Any failure, including the missing-resource case, is rethrown as a new Exception
                // carrying only the message, with no inner exception attached.
                throw new Exception("assembly error: " + ee.Message);
			}
			XmlTextReader  xtReader = new XmlTextReader(stream);
			// A null resolver stops the reader from fetching external DTDs or entities named in
			// the document.
			xtReader.XmlResolver = null;
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(xtReader);
			}
			finally
			{
				// Closing the reader also closes the resource stream it reads.
				xtReader.Close();
			}
			XmlNodeList nodelist  = doc.SelectNodes("//languages/lang");
			ArrayList langs = new ArrayList();
			foreach (XmlNode node in nodelist)
			{
				// InnerXml keeps child markup and escaped characters as written. Order follows the
				// document, duplicates are kept, and no matches gives an empty array.
				langs.Add(node.InnerXml);
			}
			return (string[])langs.ToArray(typeof(string));
		}
	
	}

}
