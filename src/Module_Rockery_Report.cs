/*
 * Builds the rockery wall report in two forms. One is tab-separated text in the Text field, which
 * can be copied out or read back into the project and wall inputs. The other is an HTML page with
 * screenshots, written under the user's project folder and then opened in a browser. The web path
 * runs as a coroutine that captures the wall view, runs the Bishop calculation once without and
 * once with seismic loading, captures each result, and waits on Project.WriteFileBytes_done after
 * every file write. It restores the seismic setting at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using LorriMex;

////////////////////////////////////////////////////////////////
//
// Module_Rockery_Report
//
[System.Serializable]
[RAtt( ERAtt.Name, "Report", ERAtt.Description, "Rockery Wall Report" )]
public class Module_Rockery_Report : RTab
{
	/// <summary>
	/// The button is shown only while IsValidProject holds: the key is valid, a project name is set
	/// and the project is connected.
	/// </summary>
	[RAtt( ERAtt.Name, "Web Report", ERAtt.Description, "Generate report on web page. Enable popups in browser", ERAtt.ShowIf, "IsValidProject", true )]
	public REntryMethod Method_WebReport;
	
	[RAtt( ERAtt.Name, "Report", ERAtt.Description, "Select and copy text (control-C), then paste text into Excel, Word, etc.", ERAtt.TextArea )]
	public REntryString Text;
	
	#region Properties

	public Module_Rockery Rockery
	{ 
	   get	
	   {
			return ParentTab as Module_Rockery;
		}
	}
	
	public Module_Rockery_Project Project
	{ 
	   get	
	   {
			return Rockery != null ? Rockery.Project : null;
		}
	}
	
	public Module_Rockery_Input Wall
	{ 
	   get	
	   {
			return Rockery != null ? Rockery.Input : null;
		}
	}
	
	public Module_Rockery_Plot Plot
	{ 
	   get	
	   {
			return Rockery != null ? Rockery.Plot : null;
		}
	}
	
	public Module_Rockery_Bishop Bishop
	{ 
	   get	
	   {
			return Rockery != null ? Rockery.Bishop : null;
		}
	}
	#endregion

	public override void UpdateGui()
	{
		if (IsSelected())
		{
			RPackage.This.cameraRotator.enabled = false;
		}

		base.UpdateGui();
	}

	/// <summary>
	/// ReportText writes a title line, a column-label line and two empty lines before the project
	/// entries. When the text is split at each CRLF, index 4 is therefore the first entry line.
	/// Both loaders start there, and the wall is recalculated after loading.
	/// </summary>
	public void LoadReport()
	{
		string text = Text;
		string[] lines = text.ToLines("\r\n");

		int i = 4;
		Project.LoadFromReport(lines, ref i);

		i = 4;
		Wall.LoadFromReport(lines, ref i);
		Wall.Calc();
	}

	string GetWebPath()
	{
		return "C:/inetpub/wwwroot/Rockery/Users/";
	}
	
	/// <summary>
	/// Null counts as an empty name. A name is rejected if it is "." or "..", or contains a slash,
	/// a backslash or a character that is not valid in a file name, so "a/b" and ".." both fail.
	/// </summary>
	private static bool IsFolderName(string name)
	{
		string n = name ?? string.Empty;
		return n != "." && n != ".."
			&& n.IndexOfAny(new char[] { '/', '\\' }) < 0
			&& n.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
	}

	/// <summary>
	/// Email and project name become folder levels, giving the web root plus "u/p/Rockery/" for
	/// user u and project p. Anything that fails IsFolderName throws ArgumentException before a
	/// path is built.
	/// </summary>
	string GetWebProjectPath()
	{
		string email = Project.Email.v;
		string project = Project.ProjectCombo.v;
		if (!IsFolderName(email) || !IsFolderName(project))
		{
			throw new ArgumentException("Invalid user or project folder name");
		}
		return GetWebPath() + email + "/" + project + "/Rockery/";
	}
		
	string GetWebFilename()
	{
		return GetWebProjectPath() + "Report.html";
	}

	protected override IEnumerator UploadScreenshot_Coroutine(string filename, int size)
	{
		// Waiting for the end of the frame lets ReadPixels copy the fully rendered screen.
		yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();

		// With size 2, a 1920x1080 screen gives a 960x540 image. Every call in this class passes
		// 1, so they keep full resolution.
		if (size > 1)
		{
			int w_new = width / size;
			int h_new = height / size;

			Color[] tex_colors = tex.GetPixels();
			Color[] tex2_colors = new Color[w_new * h_new];
			tex.Resize(w_new, h_new);

			int ctr = 0;
			for (int y = 0; y < h_new; y++)
				for (int x = 0; x < w_new; x++)
				{
					tex2_colors[ctr] = tex_colors[(x + y * width) * size];
					ctr++;
				}
			tex.SetPixels(tex2_colors);
		}
		byte[] bytes = tex.EncodeToPNG();
		// The texture is destroyed once the PNG bytes exist, so each capture releases its texture.
		Destroy(tex);

		Project.WriteToFile_Fast(GetWebProjectPath() + filename, bytes);
	}

	public void WebReport()
	{
		StartCoroutine(ShowWebReport_Coroutine());
	}

	/// <summary>
	/// Splits text into rows at each carriage return and into cells at each tab, then rewrites
	/// markup in every cell. Underscore and caret open subscript and superscript, and braces wrap
	/// symbol-font text. For example, "H_2^O" becomes "H&lt;sub&gt;2&lt;/sub&gt;O" and "x^2"
	/// becomes "x&lt;sup&gt;2&lt;/sup&gt;".
	/// </summary>
	public List<string[]> GetHtmlCells(string str)
	{
		List<string[]> cellss = new List<string[]>();

		string[] lines = str.Split('\r');
		foreach (string line in lines)
		{
			string[] cells = line.Split('\t');

			for (int i = 0; i < cells.Length; i++)
			{
				string cell = cells[i];

				bool done = false;
				// Whichever of '_' and '^' comes first is handled on each pass. When the other
				// marker follows, the tag ends there; otherwise the tag runs to the end of the
				// cell. The loop stops once neither marker is left.
				while (!done)
				{
					int j = cell.IndexOf('_');
					int k = cell.IndexOf('^');
					
					if (j >= 0)
					{
						if (k >= 0)
						{
							if (j < k)
							{
								cell = cell.Before("_") + "<sub>" + cell.Between("_", "^") + "</sub>" + cell.After("^");	
							}
							else				
							{
								cell = cell.Before("^") + "<sup>" + cell.Between("^", "_") + "</sup>" + cell.After("_");				
							}				
						}
						else
						{
							cell = cell.Before("_") + "<sub>" + cell.After("_") + "</sub>";	
						}				
					}	
					else if (k >= 0)
					{
						cell = cell.Before("^") + "<sup>" + cell.After("^") + "</sup>";			
					}
					else 
					{
						done = true;
					}
				}
			
				// A brace pair is replaced only when a closing brace follows the opening one, so a
				// lone "{" stays as it is.
				while (cell.Contains("{") && cell.After("{").Contains("}"))
				{
					cell = cell.Before("{") 
						 + "<font face=\"symbol\">" + cell.Between("{", "}") + "</font>" 
						 + cell.After("{").After("}");
				}
				cells[i] = cell;
			}

			cellss.Add(cells);
		}
		
		return cellss;
	}		
	
	private string GetHtmlTable(string str)
	{
		List<string[]> cellss = GetHtmlCells(str);
					
		str = string.Empty;
		for (int i = 0; i < cellss.Count; i++)
		{
			string cell_str = string.Empty;						
			foreach (string cell in cellss[i])
			{
				// The checks run in a fixed order, so a cell tagged with both [Check] and [Error]
				// gets the [Check] colour.
				if (cell.Contains("[Check]"))
				{
					cell_str += "<td bgcolor=#9999FF>" + cell + "</td>";					
				}
				else if (cell.Contains("[Warning]"))
				{
					cell_str += "<td bgcolor=#FFFF00>" + cell + "</td>";					
				}
				else if (cell.Contains("[Error]"))
				{
					cell_str += "<td bgcolor=#FF0000>" + cell + "</td>";					
				}
				else
				{
					cell_str += "<td>" + cell + "</td>";
				}
			}
						
			str += "<tr>" + cell_str + "</tr>";
		}

		str = "<table border=\"1\">" + str + "</table>";				
		return str;							
	}

	private string GetHtmlLines(string str)
	{
		List<string[]> cellss = GetHtmlCells(str);
					
		str = string.Empty;
		for (int i = 0; i < cellss.Count; i++)
		{
			string[] cells = cellss[i];
			for (int j = 0; j < cells.Length; j++)
			{
				// Cells keep their tabs, and each row ends with an HTML line break.
				str += cells[j] + (j < cells.Length - 1 ? "\t" : "<BR>\r\n");
			}
		}
		return str;							
	}

	private string GetLines(string str)
	{
		List<string[]> cellss = GetHtmlCells(str);
					
		str = string.Empty;
		for (int i = 0; i < cellss.Count; i++)
		{
			string[] cells = cellss[i];
			for (int j = 0; j < cells.Length; j++)
			{
				// Rows are joined with no separator between them.
				str += cells[j] + (j < cells.Length - 1 ? "\t" : string.Empty);
			}
		}
		return str;							
	}
	
	public bool isBuildingReport { get; set; }
	public IEnumerator ShowWebReport_Coroutine()
	{
		// Names are checked before any work starts, so the coroutine stops quietly instead of
		// letting GetWebProjectPath throw partway through.
		if (!IsFolderName(Project.Email.v) || !IsFolderName(Project.ProjectCombo.v))
		{
			yield break;
		}

		isBuildingReport = true;

		string projectStr = string.Empty;
		foreach (string reportText in from f in Project.EntryFields
									  let e = f.GetValue(Project) as REntry
									  where e.CanShow()
											&& e != Project.Email && e != Project.Key
											&& e != Project.TestEmail && e != Project.TestKey
											&& e != Text
									  let t = e.ReportLine()
									  where t.IsNotEmpty()
									  select t + "\r\n")
		{
			projectStr += reportText;
		}
				
		string str = string.Empty;
		foreach (string reportText in from f in Wall.EntryFields
									  let e = f.GetValue(Wall) as REntry
									  where e.CanShow()
											&& e != Project.Email && e != Project.Key
											&& e != Project.TestEmail && e != Project.TestKey
											&& e != Text
									  let t = e.ReportText()
									  where t.IsNotEmpty()
									  select t + "\r\n")
		{
			str += reportText;
		}
		
		// The package panel is collapsed for each capture and expanded again afterwards.
		Pkg.Expanded = false;

		yield return new WaitForEndOfFrame();		
		
		// The flag is cleared before each upload and then polled, so the next step starts only
		// after that file has been written.
		Project.WriteFileBytes_done = false;		
		UploadScreenshot("Wall.png", 1);
		while (!Project.WriteFileBytes_done)
		{	
			yield return null;
		}		
			
		Pkg.Expanded = true;

		Rockery.selectedTabI = 3;
		
		// The current seismic setting is saved here and put back after both runs.
		bool useSeismic = Bishop.UseSeismic;
		Bishop.UseSeismic.v = false;
		Bishop.IsCalculating = true;		
		while (Bishop.IsCalculating)
		{
			yield return null;
		}
		
		string BishopStaticStr = string.Empty;

		Pkg.Expanded = false;

		yield return new WaitForEndOfFrame();		
		
		Project.WriteFileBytes_done = false;	
		UploadScreenshot("Bishop_static.png", 1);
		while (!Project.WriteFileBytes_done)
		{	
			yield return null;
		}		
		
		foreach (string reportText in from f in Bishop.EntryFields
									  let e = f.GetValue(Bishop) as REntry
									  where e.CanShow()
									  let t = e.ReportText()
									  where t.IsNotEmpty()
									  select t + "\r\n")
		{
			BishopStaticStr += reportText;
		}

		// The seismic run sets IsCalculating and then calls Calc directly. The loop waits until
		// IsCalculating goes false.
		Bishop.UseSeismic.v = true;
    	Bishop.IsCalculating = true;
    	Bishop.Calc();
		while (Bishop.IsCalculating)
		{
			yield return null;
		}

		string BishopSeismicStr = string.Empty;

		yield return new WaitForEndOfFrame();
		
		Project.WriteFileBytes_done = false;		
		UploadScreenshot("Bishop_seismic.png", 1);
		while (!Project.WriteFileBytes_done)
		{	
			yield return null;
		}		

		foreach (string reportText in from f in Bishop.EntryFields
									  let e = f.GetValue(Bishop) as REntry
									  where e.CanShow()
									  let t = e.ReportText()
									  where t.IsNotEmpty()
									  select t + "\r\n")
		{
			BishopSeismicStr += reportText;
		}

		Bishop.UseSeismic.v = useSeismic;

		Rockery.selectedTabI = 4;
		Pkg.Expanded = true;
		
		// Only the wall and Bishop sections become bordered tables. The project section is added
		// as plain lines.
		str = GetHtmlTable(str);
		BishopStaticStr = GetHtmlTable(BishopStaticStr);
		BishopSeismicStr = GetHtmlTable(BishopSeismicStr);
	
		string html = "";
		html += "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 3.2//EN\">\r\n";
		html += "<HTML>\r\n<TITLE>Rockery Report</TITLE>\r\n";
		html += "<META HTTP-EQUIV=\"PRAGMA\" CONTENT=\"NO-CACHE\"> \r\n";
		html += "<BODY>\r\n";
		html += "<H1>Rockery Report</H1>\r\n";
		html += GetHtmlLines(projectStr);
		html += "\r\n<P>\r\n" + str;
		
		html += "\r\n<P>\r\n";
		html += "<img src=\"Wall.png\" alt=\"Rockery Wall\" />";
		
		html += "\r\n<P>\r\n";
		html += "Static Factor of Safety: <P>" + BishopStaticStr;
		html += "<P>\r\n";
		html += "<img src=\"Bishop_static.png\" alt=\"Static Global Stability\" />";
		
		html += "\r\n<P>\r\n";
		html += "Seismic Factor of Safety: <P>" + BishopSeismicStr;
		html += "<P>\r\n";
		html += "<img src=\"Bishop_seismic.png\" alt=\"Seismic Global Stability\" />";
		html += "\r\n<P>\r\n";

		html += "</BODY>\r\n</HTML>";
							
		// This write is polled like the screenshots, and a two-second pause follows before the
		// page is opened.
		Project.WriteToFile_Fast(GetWebFilename(), html);
		while (!Project.WriteFileBytes_done)
		{	
			yield return null;
		}		
		
		yield return new WaitForSeconds(2);
		
		RPackage.OpenWebPage("http://reports.example/Rockery/Users/" + Project.Email.v + "/" + Project.ProjectCombo.v + "/Rockery/Report.html", Project.UsePopups.v);
		
		isBuildingReport = false;
	}
	
	/// <summary>
	/// Creates the copyable text and stores it in Text. With no wall, the text is cleared and
	/// nothing is produced. Project entries use ReportLine, while wall and Bishop entries use
	/// ReportText. Email, key and test credentials are left out, and so is the Text entry itself,
	/// so the report never contains its own copy.
	/// </summary>
	public override string ReportText()
	{
		if (Wall == null)
		{
			Text.v = string.Empty;
			return string.Empty;
		}

		string toolTip = "\t" + "Superscript: ^, Subscript: _, {Greek}"; 
		string lineLabel = "\r\nName\tDescription\tValue\tUnit\tValue\tUnit";
		string str = "Report" + toolTip + lineLabel + "\r\n\r\n\r\n";

		string projectStr = string.Empty;
		foreach (string reportText in from f in Project.EntryFields
									  let e = f.GetValue(Project) as REntry
									  where e.CanShow()
											&& e != Project.Email && e != Project.Key
											&& e != Project.TestEmail && e != Project.TestKey
											&& e != Text
									  let t = e.ReportLine()
									  where t.IsNotEmpty()
									  select t + "\r\n")
		{
			projectStr += reportText;
		}
		str += projectStr;
				
		foreach (string reportText in from f in Wall.EntryFields
									  let e = f.GetValue(Wall) as REntry
									  where e.CanShow()
											&& e != Project.Email && e != Project.Key
											&& e != Project.TestEmail && e != Project.TestKey
											&& e != Text
									  let t = e.ReportText()
									  where t.IsNotEmpty()
									  select t + "\r\n")
		{
			str += reportText;
		}

		foreach (string reportText in from f in Bishop.EntryFields
									  let e = f.GetValue(Bishop) as REntry
									  where e.CanShow()
									  let t = e.ReportText()
									  where t.IsNotEmpty()
									  select t + "\r\n")
		{
			str += reportText;
		}

		Text.v = str;
		
		reportGenerated = true;
				
		return str;
	}

	public bool IsValidKey
	{
		get	{ return Project != null && Project.IsValidKey; }
	}

	public bool IsValidProject
	{
		get	{ return IsValidKey && Project.ProjectCombo.v.IsNotEmpty() && Project.IsConnected; }
	}
			
	/// <summary>
	/// Cleared whenever the tab is not selected, so each time the tab is selected again the report
	/// is rebuilt once, not on every draw.
	/// </summary>
	bool reportGenerated = false;
	public override bool DrawGui()
	{
		bool changed = base.DrawGui();
		
		if (!IsSelected())
		{
			reportGenerated = false;
		}
		else if (!reportGenerated)
		{
			ReportText();
		}

		return changed;
	}
}
