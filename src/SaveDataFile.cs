/*
 * Base for encrypted save records. Subclasses supply binary Save and Load, a file path, default
 * data and a debug name, and this class wraps them in a CryptoStream to write to a local file or a
 * Base64 string and to read back. A file save writes to a ".temp" sibling first and replaces the
 * real file only after the whole write succeeds. Each load first sets the validity flag to true,
 * and any failure logs, clears the flag and falls back to CreateDefaultData. A missing file also
 * gives defaults, but the flag stays true.
 */
using System;
using System.IO;

using System.Security.Cryptography;
using System.Runtime.Serialization;

public abstract class SaveDataFile : SerializableData
{
	/// <summary>
	/// False only after a load that threw.
	/// </summary>
	private bool isValid;
	
	public bool GetValid() { return isValid; }
	
	protected SaveDataFile() {}
	
	protected abstract string GetLocalSaveFilePath();
	
	public void SaveToLocalFile(IFormatter formatter, ICryptoTransform encryptor) {
		FileStream fs = null;
		
		string localPath = GetLocalSaveFilePath();
		// For example, ".../public.sav" becomes ".../public.sav.temp".
		string tempFilePath = localPath+".temp";
		bool saved = false;
		
		try {
			fs = new FileStream(tempFilePath, FileMode.Create);
			

			SaveToStream(fs, formatter, encryptor);
			// Set only after SaveToStream returns.
			saved = true;
		}
		catch (Exception e) {
			BeatniksDebugMgr.LogError("Error saving " + DebugIdentifier() + " to file");
			UnityEngine.Debug.LogException(e);
		}
		finally {
			
			if (fs != null) {
				// Disposed before the copy below reads the temp file.
				fs.Dispose();
			}
			
			// Only a fully written temp file replaces the old save.
			try {
				if (saved) {
					// File.Copy in CopySave does not overwrite, so the old save must be removed
					// first.
					File.Delete(localPath);
					CopySave(localPath, tempFilePath);
				}
			}
			catch (System.Exception e) {
				BeatniksDebugMgr.LogError("Error copying temp " + DebugIdentifier() + " to file");
				UnityEngine.Debug.LogException(e);
			}
			finally {
				// Runs whether or not the copy succeeded, so no temp file is left behind.
				// File.Delete does not throw when the file is missing.
				File.Delete(tempFilePath);
			}
		}
	}
	
	/// <summary>
	/// The destination comes first and the source second, the reverse of File.Copy.
	/// </summary>
	public void CopySave(string toName, string fromName)
	{
		File.Copy(fromName, toName);
	}
	
	
	
	public string SaveToBase64(IFormatter formatter, ICryptoTransform encryptor) {
		
		try {
			using (MemoryStream ms = new MemoryStream()) {
				SaveToStream(ms, formatter, encryptor);
				// ToArray returns only the bytes written to the stream.
				return System.Convert.ToBase64String(ms.ToArray());
			}
		}
		catch (Exception e) {
			BeatniksDebugMgr.LogError("Error saving " + DebugIdentifier() + " to string");
			UnityEngine.Debug.LogException(e);
			// An empty string marks a failed save.
			return string.Empty;
		}
	}
	
	private void SaveToStream(Stream stream, IFormatter formatter, ICryptoTransform encryptor) {
		
		CryptoStream cs = null;
		
		try {
			// Disposing the writer closes this CryptoStream, which writes the final padded block
			// and closes the target stream. ToArray in SaveToBase64 still works on the closed
			// MemoryStream.
			cs = new CryptoStream(stream, encryptor, CryptoStreamMode.Write);
			using (BinaryWriter bw = new BinaryWriter(cs)) {
				Save(bw);
			}
		}
		catch (Exception e) {
			throw e;
		}
		finally {
			if (cs != null) {
				cs.Dispose();
			}
		}
		
	}
	
	public void LoadFromLocalFile(IFormatter formatter, ICryptoTransform decryptor, ICryptoTransform legacyDecryptor) {
		
		// Assumed valid until a step throws.
		isValid = true;
		
		FileStream fs = null;
		
		string localPath = GetLocalSaveFilePath();
		
		try {
			if (!File.Exists(localPath)) {
				BeatniksDebugMgr.Log("No save data found");
				CreateDefaultData();
				return;
			}
		
			fs = new FileStream(localPath, FileMode.Open);
			// File data is decrypted fully into memory before Load runs, while Base64 data is read
			// straight from the CryptoStream.
			LoadFromStream(fs, decryptor, true);
			
		}
		catch (Exception e) {
			isValid = false;
			BeatniksDebugMgr.LogError("Error loading " + DebugIdentifier() + " from file");
			CreateDefaultData();
			UnityEngine.Debug.LogException(e);
		}
		finally {
			if (fs != null) {
				fs.Dispose();
			}
		}
	}
	
	
	public void LoadFromBase64(string s, IFormatter formatter, ICryptoTransform decryptor) {
		
		isValid = true;
		
		MemoryStream ms = null;
		
		byte[] bytes = null;
		
		try {

			bytes = System.Convert.FromBase64String(s);
			
			ms = new MemoryStream(bytes);
			LoadFromStream(ms, decryptor, false);
		}
		catch (Exception e) {
			isValid = false;
			BeatniksDebugMgr.LogError("Error loading " + DebugIdentifier() + " from string");
			CreateDefaultData();
			UnityEngine.Debug.LogException(e);
		}
		finally {
			if (ms != null) {
				ms.Dispose();
			}
		}
	}
	
	private void LoadFromStream(Stream stream, ICryptoTransform decryptor, bool decryptWholeStream) {
		CryptoStream cs = null;
		
		try {
			
			cs = new CryptoStream(stream, decryptor, CryptoStreamMode.Read);
			
			using (BinaryReader br = new BinaryReader(cs)) {
				
				if (decryptWholeStream) {
					using (MemoryStream ms = new MemoryStream()) {
						// Takes up to 50000 bytes first, then 1024 at a time until ReadBytes
						// returns an empty array at the end of the stream. For example, 51500
						// decrypted bytes are read as 50000, then 1024, then 476, and the next
						// empty read ends the loop.
						byte[] bytes = br.ReadBytes(50000);
						while (bytes.Length > 0) {
							ms.Write(bytes, 0, bytes.Length);
							bytes = br.ReadBytes(1024);
						}
						// Rewinds so that Load starts at the first decrypted byte.
						ms.Position = 0;

						using (BinaryReader br2 = new BinaryReader(ms)) {
							Load(br2);
						}
					}
				}
				else {
					Load(br);
				}
			}
		}
		catch (Exception e) {

			throw e;
		}
		finally {
			if (cs != null) {
				cs.Dispose();
			}
		}
	}
	
	/// <summary>
	/// Removes the local file and restores defaults, and leaves the validity flag unchanged.
	/// </summary>
	public void Reset() {
		string path = GetLocalSaveFilePath();
		if (File.Exists(path)) {
			File.Delete(path);
		}
		
		CreateDefaultData();
	}
	
	public abstract void CreateDefaultData();
	
	protected abstract string DebugIdentifier();
}
