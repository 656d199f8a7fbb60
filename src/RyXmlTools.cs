/*
 * Reads XML from a Unity TextAsset into an XmlDocument, and saves an XmlDocument back to an
 * existing file as UTF-8.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public static class RyXmlTools
{
	public static XmlDocument loadXml(TextAsset xmlFile)
	{
		MemoryStream s = new MemoryStream(xmlFile.bytes);
		XmlReader r = XmlReader.Create(s);
		XmlDocument xmlDoc = new XmlDocument();
		
		try
		{
			xmlDoc.Load(r);
		}
		catch (Exception ex)
		{
			// After an error, the document is still returned, and the finally block logs "loaded"
			// either way.
			Debug.Log("Error loading " + xmlFile.name + ":\n" + ex);
		}
		finally
		{
			Debug.Log(xmlFile.name + " loaded");
		}
		
		return xmlDoc;
    }

    public static void writeXml(string filepath, XmlDocument xmlDoc)
    {
        // Writes only to a file that already exists; a missing path writes nothing.
        if (File.Exists(filepath))
        {
            using (TextWriter textWriter = new StreamWriter(
                filepath, false, System.Text.Encoding.UTF8))
            {
                xmlDoc.Save(textWriter);
            }
        }
    }
}
