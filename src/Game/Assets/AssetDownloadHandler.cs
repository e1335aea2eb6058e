using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System.Collections.Generic;

using System;

namespace Game.Assets
{
/// <summary>
/// Streams the response body straight into a file at the given path; once complete, the whole file
/// is read back into memory as well.
/// </summary>
public class AssetDownloadHandler : DownloadHandlerScript
{
	private bool						m_isLoaded;
	private List<byte>					m_bytes;
	private int							m_length;
	private FileStream 					m_fs;
	private byte[]						m_downloadedBytes;
	private long						m_downloadedByteLength;
	
	public AssetDownloadHandler(string path, byte[] buffer)
		: base (buffer)
	{
		m_bytes = new List<byte>();
		m_isLoaded = false;
		m_downloadedByteLength = 0;

		// The parent folders must exist before the FileStream is opened, or FileMode.Create
		// throws.
		CreateDirectories (path);

		// FileMode.Create truncates any existing file, so a retried download starts from empty.
		m_fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
	}
	
	protected override bool ReceiveData(byte[] data, int dataLength)
	{
		// A closed file (ForceCloseFileSteram) takes no more data, and the transfer stops.
		if (m_fs == null)
		{
			return false;
		}
		m_fs.Write(data, 0, dataLength);
		m_downloadedByteLength += dataLength;
		return true;
	}
	
	protected override void CompleteContent()
	{
		if (m_fs == null)
		{
			return;
		}
		m_fs.Flush();

		// Reads the file back so GetDownloadData returns the bytes written, which is the file
		// length and not the reported content length.
		m_downloadedBytes = new byte[m_fs.Length];
		m_fs.Seek (0, SeekOrigin.Begin);
		m_fs.Read (m_downloadedBytes, 0, m_downloadedBytes.Length);

		m_fs.Close();
		
		m_fs = null;
		m_isLoaded = true;
	}
	
	protected override void ReceiveContentLength(int contentLength)
	{
		m_length = contentLength;
	}
	
	public bool IsLoaded()
	{
		return m_isLoaded;
	}

	public long GetLoadedDataSize()
	{
		return m_downloadedByteLength;
	}
	
	public byte[] GetDownloadData()
	{
		return m_downloadedBytes;
	}

	/// <summary>
	/// Closes the file of a transfer given up on; what was written stays as it is.
	/// </summary>
	public void ForceCloseFileSteram()
	{
		if (m_fs != null)
		{
			m_fs.Close();
			m_fs = null;
		}
	}

	/// <summary>
	/// Lets the handler go: the file is closed and the bytes read back are dropped.
	/// </summary>
	public void Destroy()
	{
		ForceCloseFileSteram();
		m_downloadedBytes = null;
	}

	/// <summary>
	/// Creates each folder above the last '/'-separated segment. For "a/b/c.bin" it ensures "a/"
	/// and then "a/b"; the file name segment is skipped.
	/// </summary>
	private void CreateDirectories(string path)
	{
		var words = path.Split('/');
		
		var count = 1;
		var filePath = string.Empty;
		
		foreach (var word in words) {
			if (count == words.Length) {
				break;
			}
			
			// The first segment keeps its own root (empty for '/', a drive letter, or a relative folder).
			var currentDir = (count == 1) ? word + "/" : Path.Combine (filePath, word);
			
			if (!Directory.Exists (currentDir)) {
				Directory.CreateDirectory (currentDir);
			}
			
			filePath = currentDir;
			
			count++;
		}
	}
}
}
