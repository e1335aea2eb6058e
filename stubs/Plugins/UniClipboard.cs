// Stand-in for the UniClipboard plug-in (the device clipboard): the clipboard is this process's own,
// SetText keeps the text and GetText gives it back.
public static class UniClipboard
{
	static string s_text = "";

	public static void SetText(string text)
	{
		s_text = text;
	}

	public static string GetText()
	{
		return s_text;
	}
}
