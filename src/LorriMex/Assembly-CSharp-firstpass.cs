global using static LorriMex.RBase;
using System;
using System.Collections.Generic;
using System.IO;
namespace LorriMex
{
#region RBase
	public class RBase
	{
		public static bool DEM = false;
		public static bool TOMO = false;
		public static bool Crsp2D = false;
		public static bool Crsp3D = false;
		public static bool Crsp3D_Upgrade = false;
		public static bool GAS = false;
		public static bool GroundWater = false;
		public static bool Rockery = false;
		public static bool GAP_SNAP = false;
		public static bool Embankment = false;
		public static int Rockery_Upgrade = -1;
		public static string[] LocationFormatStrings = new string[]
		{
			"United States","USA", "COLORADO","CO", "VIRGINIA","VA","CALIFORNIA","CA","DISTRICT OF COLUMBIA WASHINGTON","DC Washington","PARKER","Parker","DENVER","Denver"
		};
		public static DateTime ExpireDate;
		public static DateTime StartTime = DateTime.Now;
		public static string AppName;
		public static string AppDescription;

		private RBase()
		{
		}

		public static bool Open(string file)
		{
			if (!file.Exists()) return false;
			System.Diagnostics.Process proc = new System.Diagnostics.Process();
			proc.StartInfo.FileName = file;
			proc.StartInfo.UseShellExecute = true;
			proc.StartInfo.CreateNoWindow = false;
			proc.Start();
			proc.WaitForExit();
			proc.Dispose();
			return true;
		}
		
		public static int ScreenWidth { get { return 1024; } }
		public static int ScreenHeight { get { return 768; } }
		
		public static Type GetDataType(string fullyQualifiedName)
		{
			return Type.GetType(fullyQualifiedName);
		}
		
		public static string[] CommandLineArgs
		{
			get
			{
				System.Collections.ArrayList arr = new System.Collections.ArrayList();
				string[] args = Environment.GetCommandLineArgs();
				for (int i = 1; i < args.Length; ++i) arr.Add(args[i].After("?").Before("#"));
				return (string[])arr.ToArray(typeof(string));
			}
		}

		public static object CreateInstance(Type type, params object[] args)
		{
			return Activator.CreateInstance(type, args);
		}

		public static object CreateInstance(string typeName, params object[] args)
		{
			Type type = RBase.GetDataType(typeName);
			if (type == null) { Console.WriteLine("Class <" + typeName + "> not found"); return null; }
			return CreateInstance(type,args);
		}

		public static bool IsType(Type parent, string fullyQualifiedName)
		{
			Type child = RBase.GetDataType(fullyQualifiedName);
			if (child == null) return false;
			
			return IsType(parent, child);
		}

		public static bool IsType(object parent, string fullyQualifiedName)
		{
			Type child = RBase.GetDataType(fullyQualifiedName);
			if (parent == null || child == null) return false;
			
			return IsType(parent.GetType(), child);
		}

		public static int StringToIntCode(string s, int min, int max)
		{
			int sum = 0;
			for (int i = 0; i < s.Length; i += 2)
			{
				if (i + 1 < s.Length) sum += (s[i] << 8) + s[i + 1];
				else sum += (s[i] << 8);
			}
			return (sum % (max - min)) + min;
		}

		public static byte StringToByteCode(string s)
		{
			return (byte)StringToIntCode(s, 1, 254);
		}

#if !(UNITY_IPhone) && !(UNITY_WEB_PLAYER) && !(UNITY_WEBGL) && !(UNITY_ANDROID)


		public static object CreateInstance(Type type)
		{
			return Activator.CreateInstance(type);
		}

		public static object CreateInstance(string typeName)
		{
			Type type = RBase.GetDataType(typeName);
			if (type == null)
			{
				// for scripts attached to meshes
				System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (System.Reflection.Assembly ass in assemblies)
				{
					Type[] types = ass.GetTypes();
					foreach (Type t in types)
					{
						if(typeName == t.FullName) { type = t; break; }
					}
					if (type != null) break;
				}
			}
			if (type == null) { throw new Exception("Class <" + typeName + "> not found"); }
			return CreateInstance(type);
		}

		public static bool IsType(Type parent, Type child)
		{
			return child.IsAssignableFrom(parent);
		}

		public static bool IsType(object parent, Type child)
		{
			if (parent == null) return false;
			
			return IsType(parent.GetType(), child);
		}

		public static bool IsType(object parent, object child)
		{
			if (parent == null || child == null) return false;
			
			return IsType(parent.GetType(), child.GetType());
		}

		public static bool IsType(Type parent, object child)
		{
			if (child == null) return false;

			return IsType(parent, child.GetType());
		}

		public static int GetNumberOfProcessors()
		{
			return Environment.ProcessorCount;
		}

		public static string GetIPAddress()
		{
			string page = GetPageSource("http://checkip.dyndns.org/");
			return page.Between("Current IP Address: ", "</body>");
		}
		
		public static string GetPageSource(string URL)
		{
			System.Net.WebClient wc = new System.Net.WebClient();
			string page = wc.DownloadString(URL);
			wc.Dispose();
			return page;
		}

		public static string GetLocationFromIP(string ip)
		{
			string city, state, country;
			string location = "US CO PARKER";

			if (ip != "127.0.0.1")
			{
				string page = GetPageSource("http://ipinfodb.com/ip_locator.php?ip=" + ip);
				page = page.After("<li>Country : ");
				country = page.Before(" <img");
				state = page.Between("<li>State/Province : ", "</li>");
				city = page.Between("<li>City : ", "</li>");
				location = country + ", " + state + ", " + city;
			}
			return location.ReplaceAll(LocationFormatStrings);
		}
		
		public static string GetSystemRunTime()
		{
			TimeSpan timeSpan = DateTime.Now-StartTime;
			return timeSpan.ToString(false);
		}
		
#endif

		public static int mouseButton = -1;
		
		public static bool NoModifierKey { get { return !Ctrl && !Alt && !Shift; } }
		public static bool Ctrl { get { return UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftControl) || 
				UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightControl); } }
		public static bool CtrlOnly { get { return Ctrl && !Alt && !Shift; } }
		public static bool Alt { get { return UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftAlt) || 
				UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightAlt); } }
		public static bool AltOnly { get { return !Ctrl && Alt && !Shift; } }
		public static bool Shift { get { return UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftShift) || 
				UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightShift); } }
		public static bool ShiftOnly { get { return !Ctrl && !Alt && Shift; } } 
		public static bool CtrlAlt { get { return Ctrl && Alt; } }
		public static bool CtrlAltOnly { get { return Ctrl && Alt  && !Shift; } }
		public static bool CtrlShift { get { return Ctrl && Shift; } }
		public static bool CtrlShiftOnly { get { return Ctrl && Shift && !Alt; } }
		public static bool AltShift { get { return Alt && Shift; } }
		public static bool AltShiftOnly { get { return Alt && Shift && !Ctrl; } }
		public static bool CtrlAltShift { get { return Ctrl && Alt && Shift; } }

		public static bool LeftMouse { get { return mouseButton == 0; } }
		public static bool RightMouse { get { return mouseButton == 1; } }
		public static bool MiddleMouse { get { return mouseButton == 2; } }
		public static bool NoMouse { get { return mouseButton == -1; } }
		
		public static void Swap(ref double a, ref double b) { double t = a; a = b; b = t; }
		public static void Swap(ref int a, ref int b) { int t = a; a = b; b = t; }
		public static void Swap(ref float a, ref float b) { float t = a; a = b; b = t; }
		public static void Swap(ref string a, ref string b) { string t = a; a = b; b = t; }
		public static void Swap(ref UnityEngine.Vector3 a, ref UnityEngine.Vector3 b) { UnityEngine.Vector3 t = a; a = b; b = t; }
		public static void Swap(ref V2 a, ref V2 b) { V2 t = a; a = b; b = t; }
		public static void Swap(ref V3 a, ref V3 b) { V3 t = a; a = b; b = t; }
		
		static string statusText;
		public static string StatusText { get { return statusText; } }
		
		static List<int> StatusUpdateN = new List<int>();
		static List<int> StatusUpdateI = new List<int>();
		static List<string> StatusTexts = new List<string>();

		public static string Status(string s, int updateN = 0)
		{
			if (updateN == 0) { statusText = s; return s; }
			StatusUpdateN.Add(updateN);
			StatusUpdateI.Add(0);
			StatusTexts.Add(s);
			SetStatusText();
			return s;
		}

		public static void UpdateStatus(int updateN, params object[] args)
		{
			Status(string.Empty.Append(args), updateN);
		}
		
		private static void SetStatusText()
		{
			statusText = string.Empty;
			for (int i = 0; i < StatusUpdateN.Count; i++)
				statusText += (i == 0 ? string.Empty : ", ").Append(
					StatusTexts[i]," ",((StatusUpdateI[i]+1)*100/StatusUpdateN[i]),"%");
		}

		public static bool UpdateStatus()
		{
			int i = StatusUpdateN.Count - 1;
			if (i < 0) return false;

			StatusUpdateI[i]++;

			if (StatusUpdateI[i] < StatusUpdateN[i]) SetStatusText();
			else if (StatusUpdateI[i] == StatusUpdateN[i])
			{
				StatusUpdateN.RemoveAt(i);
				StatusUpdateI.RemoveAt(i);
				StatusTexts.RemoveAt(i);
				SetStatusText();
			}
			return true;
		}

		public static DateTime dTime = DateTime.Now;

		public static void Write(params object[] strs)
		{
			DateTime now = DateTime.Now;
			TimeSpan dspan = now - dTime;
			dTime = now;
			UnityEngine.Debug.Log("*" + dspan.ToString_ms() + ": ".Append(strs));
		}
		public static void W(params object[] strs)
		{
			DateTime now = DateTime.Now;
			TimeSpan dspan = now - dTime;
			dTime = now;
			UnityEngine.Debug.Log("*" + dspan.ToString_ms() + ": ".Append(strs));
		}
		
	public static void CreateDesktopShortcut(string exeName, string icon)
	{
		string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
		string file = desktop + '\\' + exeName.AfterLast("\\").Before(".exe") + ".url";
		if (file.Exists()) RFile.Delete(file);

		using (StreamWriter writer = new StreamWriter(file))
		{
			string exePath = exeName;
			writer.WriteLine("[InternetShortcut]");
			writer.WriteLine("URL=file:///" + exePath);
			writer.WriteLine("IconIndex=0");
			icon = icon.Replace('\\', '/');
			writer.WriteLine("IconFile=" + exePath);
			writer.Flush();
		}
	}

	

		private static void SendEmail(string From, string To, string Subject,
		                              string Body, string host, int port, string username, string password, bool enableSsl)
		{
			System.Net.Mail.MailMessage mailMessage = new System.Net.Mail.MailMessage();
			mailMessage.From = new System.Net.Mail.MailAddress(From);
			mailMessage.To.Add(To);
			mailMessage.Subject = Subject;
			mailMessage.Body = Body;
			try
			{
				new System.Net.Mail.SmtpClient(host, port) {
					Credentials = new System.Net.NetworkCredential(username, password), EnableSsl = enableSsl
				}.Send(mailMessage);
			}
			catch (System.Exception ex) { Write("error = ", ex); }
		}

		static System.Net.Security.RemoteCertificateValidationCallback hd;

		private static void SendGEmail(string From, string To, string Subject,
		                              string Body, string host, int port, string username, string password, bool enableSsl)
		{
			System.Net.Mail.MailMessage mailMessage = new System.Net.Mail.MailMessage();
			mailMessage.From = new System.Net.Mail.MailAddress(From);
			mailMessage.To.Add(To);
			mailMessage.Subject = Subject;
			mailMessage.Body = Body;
			try
			{
				System.Net.Mail.SmtpClient sc = new System.Net.Mail.SmtpClient(host, port);
				sc.Credentials = new System.Net.NetworkCredential(username, password);
				sc.EnableSsl = enableSsl;

				sc.Send(mailMessage);
			}
			catch (System.Exception ex) { Write("error = ", ex); }
		}
		

		/// <summary>host:port of a mail server to send through instead of the outside one (plain SMTP, no login); from SMTP_SERVER.</summary>
		public static string SmtpServer = Environment.GetEnvironmentVariable("SMTP_SERVER");

		public static void SendEmail(string To, string Subject, string Body)
		{
			Subject = Subject.Replace("\r", string.Empty).Replace('\n', ' ');   // one line: .NET's MailMessage refuses a subject with line breaks
			if (SmtpServer.IsNotEmpty())
				SendEmail("\"Example Sender\" <sender@mail.example>", To, Subject, Body, SmtpServer.Before(":"), SmtpServer.After(":").ToInt(), string.Empty, string.Empty, false);
			else
			SendGEmail("\"Example Sender\" <sender@mail.example>", To, Subject, Body, "smtp.gmail.com", 587,
			           "YOUR_SMTP_USERNAME","YOUR_SMTP_PASSWORD",true);
		}
		
	}
#endregion

	public class GameObjects : List<UnityEngine.GameObject> { }
}
