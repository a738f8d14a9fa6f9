// Stands in for the NativeShare plug-in: Share() logs what it was given.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
	readonly List<string> m_files = new List<string>();
	string m_subject = "", m_text = "";

	public NativeShare AddFile(string filePath, string mime = null) { m_files.Add(filePath + (mime == null ? "" : " (" + mime + ")")); return this; }
	public NativeShare SetSubject(string subject) { m_subject = subject; return this; }
	public NativeShare SetText(string text) { m_text = text; return this; }

	public void Share()
	{
		Debug.Log(string.Format("NativeShare: files [{0}], subject \"{1}\", text \"{2}\"", string.Join(", ", m_files), m_subject, m_text));
	}
}
