/*
 * Static helpers for file and folder work under a Unity application, plus the lookup of working,
 * executable and project folders. Listing helpers create a missing folder first and return null on
 * any error, while copy, move and delete helpers tolerate missing files. ExePath and WorkPath are
 * filled lazily from Application.dataPath on first read, and projectPath takes WorkPath when the
 * type is first used. Dialog-style methods share the static Filename field between a calling
 * thread and a worker thread.
 */
using System;

using System.IO;

using System.Threading;

namespace LorriMex
{
	public class RFile
	{
		/// <summary>
		/// Set during type initialization, so it reads WorkPath and therefore Application.dataPath
		/// before any caller can assign ProjectPath.
		/// </summary>
		static string projectPath = WorkPath;

		/// <summary>
		/// Handshake between the worker thread and GetFilenameToOpenThread: null while pending,
		/// empty string for no selection, otherwise the chosen name.
		/// </summary>
		static string Filename;
		public static string exePath = null;
		public static string workPath = null;

		public static DateTime FileDateTime = DateTime.Now;
		
		private RFile()
		{
		}
		
		/// <summary>
		/// Target paths are formed by replacing path1 with path2 inside each source path, so the
		/// whole folder tree is rebuilt before any file is copied; File.Copy without overwrite
		/// throws if a target file already exists.
		/// </summary>
		public static void CopyDirectory(string path1, string path2)
		{
			if (!Directory.Exists(path2)) Directory.CreateDirectory(path2);
			string[] dirs = Directory.GetDirectories(path1, "*", SearchOption.AllDirectories);
			foreach (string dirPath in dirs)
			{
				string newPath = dirPath.Replace(path1, path2);
				if (!Directory.Exists(newPath)) Directory.CreateDirectory(newPath);
			}
			string[] files = Directory.GetFiles(path1, "*.*", SearchOption.AllDirectories);
			// The total file count goes to the status display, and each finished copy advances it
			// by one.
			RBase.Status("Copy Directory", files.Length);
			foreach (string filePath in Directory.GetFiles(path1, "*.*", SearchOption.AllDirectories))
			{
				string newPath = filePath.Replace(path1, path2);
				File.Copy(filePath, newPath);
				RBase.UpdateStatus();
			}
		}
		
		/// <summary>
		/// A missing folder is created, so the caller gets an empty array rather than an error; any
		/// exception yields null.
		/// </summary>
		public static string[] GetFiles(string path)
		{
			try
			{
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
			return Directory.GetFiles(path);
			}
			catch (Exception)
			{
				return null;	
			}
		}
		public static string[] GetFiles(string path, string searchPattern)
		{
			try
			{
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
			return Directory.GetFiles(path, searchPattern);
			}
			catch (Exception)
			{
				return null;	
			}
		}
		/// <summary>
		/// Searches recursively and normalizes backslashes to forward slashes in every returned
		/// path.
		/// </summary>
		public static string[] GetAllFiles(string path, string searchPattern)
		{
			try
			{
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
			string[] files = Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);
			for (int i = 0; i < files.Length; i++)
				files[i] = files[i].Replace('\\', '/');
			return files;
			}
			catch (Exception)
			{
				return null;	
			}
		}
		
		/// <summary>
		/// A missing file reports size 0, so two missing files, or a missing file and an empty one,
		/// count as the same size; lengths are cast to int.
		/// </summary>
		public static int GetFileSize(string filename)
		{
			if (File.Exists(filename))	
			{
				FileInfo fi = new FileInfo(filename);
				return (int) fi.Length;
			}
			else
				return 0;
		}
		public static bool IsSameSize(string file1, string file2)
		{
			return GetFileSize(file1) == GetFileSize(file2);
		}
		public static void CopyIfDifferentSize(string fromFile, string toFile) 
		{
			if (!IsSameSize(fromFile, toFile)) Copy(fromFile, toFile);
		}
		
		/// <summary>
		/// The copy overwrites the target; if it fails, the method returns quietly. Afterwards the
		/// timestamps are aligned: when the source time has a nonzero millisecond part, the source
		/// takes the copy's time, otherwise the copy takes the source's time, and errors there are
		/// ignored.
		/// </summary>
		public static void Copy(string fromFile, string toFile) 
		{
			Directory.CreateDirectory(Path.GetDirectoryName(toFile));
			FileInfo fin = new FileInfo(fromFile);
			try 
			{
				File.Copy(fromFile, toFile, true);
			}
			catch (Exception) 
			{
				return;
			}
			FileInfo fout = new FileInfo(toFile);
			if (fin.LastWriteTimeUtc != fout.LastWriteTimeUtc) 
			{
				try 
				{
					if (fin.LastWriteTimeUtc.Millisecond > 0)
							fin.LastWriteTimeUtc = fout.LastWriteTimeUtc;
						else
							fout.LastWriteTimeUtc = fin.LastWriteTimeUtc;
				}
				catch (Exception) 
				{
				}
			}
		}
		
		/// <summary>
		/// An existing target is removed first; when there is none, its parent folder is created so
		/// the move has somewhere to go.
		/// </summary>
		public static void Move(string fromFile, string toFile)
		{
			if (File.Exists(toFile)) File.Delete(toFile);
			else Directory.CreateDirectory(Path.GetDirectoryName(toFile));
			File.Move(fromFile, toFile);
		}
		
		public static void Delete(string file)
		{
			if (File.Exists(file)) File.Delete(file);
		}
		/// <summary>
		/// A file that cannot be deleted is logged and the loop moves on to the rest.
		/// </summary>
		public static void Delete(string path, string filter)
		{
			if (Directory.Exists(path)) 
			foreach (string filename in Directory.GetFiles(path, filter))
			{
				try
				{
				File.Delete(filename);
				}
				catch (Exception ee)
				{
					RBase.W(ee.ToString());
				}
			}
		}
		/// <summary>
		/// Makes up to 10 attempts, waiting one second after each IOException; once the attempts
		/// run out, the method returns silently.
		/// </summary>
		public static void DeleteDirectory(string path)
		{
			if (Directory.Exists(path)) 
				for (int i=0; i<10; i++)
			try 
			{
				Directory.Delete(path, true);
				break;
			}
			catch (System.IO.IOException e) {
				Thread.Sleep(1000); // RETRY
			} 
		}
		
		/// <summary>
		/// Deletes the files at each level first, then recurses into subfolders, then deletes the
		/// folder itself.
		/// </summary>
		public static void DeleteAll(string path)
		{
			foreach (string p in Directory.GetFiles(path, "*.*"))
					File.Delete(p);
			foreach (string d in Directory.GetDirectories(path))
				{
					DeleteAll(d);
				}
			Directory.Delete(path, true);
		}
		
		public static string GetFilename(string title, string subDirectory)
		{
			return GetFilenameToOpen(title, subDirectory, "All files (*.*)|*.*");
		}

		public static string GetFilenameToOpen(string title, string directory, string filter)
		{
			return null;
		}
		
		private static void GetFilenameToOpenThread() 
		{   
			Filename = GetFilenameToOpen("SEG2 file", ProjectPath, "SEG2 files (*.dat)|*.dat");   
			if (Filename == null) Filename = string.Empty;
		}
		
		// USE ONLY IN A THREAD
		public static string GetFilenameToOpenThread(string title, string subDirectory, string filter)
		{
			Filename = null;
			Thread t = new Thread(new ThreadStart(GetFilenameToOpenThread));  
			t.SetApartmentState(ApartmentState.STA);  
			t.Start();  
			
			while (Filename == null) Thread.Sleep(100);
			
			if (Filename == string.Empty) Filename = null;
			
			return Filename;
		}
		
		public static string GetFilenameToSave(string title, string directory, string filter)
		{
			return null;
		}
		
		/// <summary>
		/// Both missing counts as equal, and only one missing counts as different. Times are
		/// truncated to whole seconds, so 10:00:01.9 and 10:00:04.1 give 1 and 4, a distance of 3,
		/// which is equal.
		/// </summary>
		public static bool WriteTimeEqual(string f1, string f2)
		{
			if (!File.Exists(f1))
				return !File.Exists(f2);
			if (!File.Exists(f2))
				return false;
			// Convert tick to secods
			long r1 = File.GetLastWriteTimeUtc(f1).Ticks;
			long r2 = File.GetLastWriteTimeUtc(f2).Ticks;
			int s1 = (int) (r1 / TimeSpan.TicksPerSecond);
			int s2 = (int) (r2 / TimeSpan.TicksPerSecond);
			// Absolut distance
			int d = Math.Abs(s1 - s2);
			// Tolerance is 3 seconds
			return d <= 3;
		}

		public static string ExePath
		{
			get
			{
				if (exePath.IsEmpty())
					exePath = UnityEngine.Application.dataPath.BeforeLastIncluding("/");
				return exePath;
			}
		}
		
		public static string WorkPath
		{
			get
			{
				if (workPath.IsEmpty())
					workPath = UnityEngine.Application.dataPath.BeforeLastIncluding("/");
				if (workPath.IsEmpty())
					workPath = ExePath;
				return workPath;
			}
		}
		
		public static string ProjectPath // Last directory with '/' at the end
		{ 
			set
			{
				projectPath = value;
			}
			get
			{
				return projectPath;
			}
		}

		/// <summary>
		/// Returns an empty string when ProjectPath does not start with WorkPath.
		/// </summary>
		public static string ProjectName
		{ 
			get
			{
				if (ProjectPath.StartsWith(WorkPath))
					return ProjectPath.After(WorkPath).BeforeLast("/");
				else
					return string.Empty;
			}
		}
		
		public static string DataPath
		{
			get
			{
				return projectPath + "Data/";
			}
		}

		/// <summary>
		/// Returns true as soon as the folder or any folder below it holds a match.
		/// </summary>
		public static bool DirTreeHasFile(string path, string filter)
		{
			if (Directory.GetFiles(path, filter).Length > 0)
				return true;
			foreach (string dir in Directory.GetDirectories(path))
			{
				if (Directory.GetFiles(dir, filter).Length > 0)
					return true;
				if (DirTreeHasFile(dir, filter))
					return true;
			}
			return false;
		}

		/// <summary>
		/// True only when fileVersion is strictly later than the parsed date.
		/// </summary>
		public static bool Version(DateTime fileVersion, string date)
		{
			return fileVersion > date.ToDate();
		}

		public static void Rename(string oldName, string newName)
		{
			// Both names must end with "/" to be treated as folders; an existing target folder is
			// set aside and removed only after the move succeeds, an existing target file is removed first.
			if (oldName.EndsWith("/") && newName.EndsWith("/"))
			{
				if (Directory.Exists(oldName))
					try
					{
						string backup = null;
						if (Directory.Exists(newName))
						{
							backup = newName.TrimEnd('/') + "_" + Path.GetRandomFileName() + "/";
							Directory.Move(newName, backup);
						}
						try
						{
							Directory.Move(oldName, newName);
						}
						catch (Exception)
						{
							if (backup != null) Directory.Move(backup, newName);
							throw;
						}
						if (backup != null) Directory.Delete(backup, true);
					}
					catch (Exception e)
					{
						UnityEngine.Debug.LogError("Could not rename "+oldName+" to "+newName+": error = "+e.ToString());
					}
			}
			else
			{
				// In the file branch the target is removed before anything else, and the move
				// happens only if the source exists.
				if (File.Exists(newName))
					Delete(newName);
				if (File.Exists(oldName))
					File.Move(oldName, newName);
			}
		}

		public static bool Exists(string filename)
		{
			return File.Exists(filename);
		}

		/// <summary>
		/// Returns false instead of throwing when the folder cannot be created.
		/// </summary>
		public static bool CreateDirectory(string path)
		{
			try
			{
				if (!Directory.Exists(path)) 
					Directory.CreateDirectory(path);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static string AskUserForPath(string initialPath = null)
		{
			string path = initialPath.IsEmpty() ? ProjectPath : initialPath;
			if (path.EndsWith("\\"))
				path = path.BeforeLast("\\");
			if (!CreateDirectory(path))
				return null;
			return null;
		}
	}
}
