/*
 * Shows the assigned text as a paged, scrollable list of lines and, while reading is on, speaks it
 * chunk by chunk through the settings' speech calls. Read toggles reading and takes the starting
 * character offset from the scrollbar position. DrawGui runs on each GUI pass: it builds the line
 * offsets if they are missing and draws the visible page with a highlighted band. When speech is
 * idle it sends the next chunk, moves the scrollbar forward one line and updates the timing stats.
 * The scrollbar value is the current line index into the offset array shared with the settings.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;

using LorriMex;
using RField;

[Serializable]
[RAtt(ERAtt.Name, "Reader", ERAtt.Description, "Packet for reading assigned text")]
public class Module_BookReader_Reader : RTab
{
	[RAtt(ERAtt.Name, "Show", ERAtt.ShowIf, "ShowScrollValue", false)]
    public REntryFloat ScrollValue;
    public GUISkin GuiSkin;
    public Texture2D NormalTexture;
    public Texture2D HighlightTexture;

    public Module_BookReader BookReader
    {
        get
        {
            return (ParentTab as Module_BookReader);
        }
    }

	public Module_BookReader_Settings BookReader_Settings
	{
		get
		{
            return BookReader.Settings;
		}
	}

	float size;
	float topValue;
	float bottomValue;
	Rect rect;

	bool IsReading;
	float lineHeight;
	int topReadLine;
	int bottomReadLine;
	public float readRate = 0.1f;
	/// <summary>
	/// Character offset in the text where the next spoken chunk starts; -1 means there is no
	/// position.
	/// </summary>
	int textIndex = -1;

	[RAtt(ERAtt.Name, "Read", ERAtt.Description, "Read using computer voice.  Turn down volume for silent reading.")]			
    public REntryMethod Method_Read;

	[RAtt(ERAtt.Name, "Stats", ERAtt.ReadOnly)]
	public REntryString Stats;

    /// <summary>
    /// Character offsets where lines start; line i spans from lines[i] up to lines[i + 1].
    /// </summary>
    int[] lines;
    int topScreenLine;
    int bottomScreenLine;
    public float maxLineWidth = 0;

    float nextReadTime;
    DateTime StartTime;
    int SelectionStart;

    public bool ShowScrollValue()
    {
        return false;
    }

	public void Read()
	{
		if (IsReading)
		{
			IsReading = false;
			Method_Read.Name = "Read";
		}
		else
		{
			IsReading = true;
			Method_Read.Name = "Stop";
			BookReader_Settings.SetVolumeRate();
			// Rounds the scroll value to a line index; an index past the last line leaves
			// textIndex at -1.
			int index = (int)Math.Round(ScrollValue.v);
			lines = BookReader_Settings.LinePointers;
			textIndex = index < lines.Length ? lines [index] : -1;
			StartTime = DateTime.Now;
			// Marks where this session began, so the stats extrapolate only from characters read
			// since Read was pressed.
			SelectionStart = textIndex;
		}
	}

	public override void StartGui()
	{
		base.StartGui();
		// The scrollbar first spans the full height of the right-hand 22-pixel strip; DrawGui
		// later moves it below the previous layout control.
		rect = new Rect(Screen.width - 22, 0, 22, Screen.height);
		size = 1f;
		topValue = 0;
		bottomValue = 10;
	}

	public Font TextFont;

	public override bool DrawGui()
	{
		bool b = base.DrawGui();
		if (BookReader && IsSelected())
		{
			GUISkin oldSkin = GUI.skin;
			GUI.skin = GuiSkin;
			GUI.skin.label.font = TextFont;
			lines = BookReader_Settings.LinePointers;
			if (lines.Length == 0)
			{
				float scrollV = ScrollValue.v / bottomValue;
				BookReader_Settings.CalcLinePointers();
				lines = BookReader_Settings.LinePointers;
				// If recalculation still gives no lines, or the fraction is above 1, nothing is
				// drawn on this pass.
				if (lines.Length > 0 && scrollV <= 1)
				{
					ScrollValue.v = lines.Length * scrollV;
					textIndex = lines[RMath.Clamp(0, (int)Math.Round(ScrollValue.v), lines.Length - 1)];
				}
				else
				{
					GUI.skin = oldSkin;
					return b;
				}
			}
			GUI.skin.label.fontSize = (int)BookReader_Settings.FontSize;
			Vector2 charSize = BookReader_Settings.CharSize();
			int yPadding = 4;
			float lineHeight = charSize.y + yPadding;
			int maxLinesPerScreen = (int)Math.Ceiling(Screen.height / lineHeight) - 4 - 1;
            // Done once, while the bar still spans the whole screen: it moves to 30 pixels below
            // the last laid-out control. A height of 1 is skipped because Unity returns a
            // placeholder rect during the layout event.
            if (rect.height == Screen.height)
            {
                Rect currRect = GUILayoutUtility.GetLastRect();
                if (currRect.height != 1)
                {
                    float y = currRect.y + 30;
                    rect = new Rect(Screen.width - 22, y, 22, Screen.height - y);
                }
            }
            // Replaces the screen-based estimate with the count that fits the bar: a height of 700
            // with lineHeight 20 gives 35 - 2 = 33.
            maxLinesPerScreen = (int)Math.Ceiling(rect.height / lineHeight) - 2;
			bottomValue = lines.Length;
			float scrollValue0 = ScrollValue.v;
			ScrollValue.v = GUI.VerticalScrollbar(rect, ScrollValue, size, topValue, bottomValue);
			// Dragging the scrollbar moves the speaking position to the start of the chosen line.
			if (ScrollValue.v != scrollValue0)
			{
				int i = RMath.Clamp(0, (int)Math.Round(ScrollValue.v), lines.Length - 1);
				textIndex = lines[i];
			}
            int numLinesMargin = 2;
            // The page flips only when the current line leaves the middle band inside two-line
            // margins. With 33 lines per screen, the band holds 29; currLine 40 gives v = 38 / 29
            // = 1, a first line of 31, a middle of 45 and a top line of 45 - 16 = 29.
            int nonMarginLines = maxLinesPerScreen - 2 * numLinesMargin;
            int currLine = (int)Math.Round(ScrollValue.v);
            int v = ((nonMarginLines > 0) ? Mathf.Max(0, (currLine - numLinesMargin) / nonMarginLines) : 0);
            int firstLineOfPage = v * nonMarginLines + numLinesMargin;
            int middleOfPage = firstLineOfPage + nonMarginLines / 2;
            topScreenLine = Mathf.Max(0, middleOfPage - (maxLinesPerScreen / 2));
            // Capped at lines.Length - 1 because each drawn line reads lines[i + 1] as its end.
            bottomScreenLine = Mathf.Min(topScreenLine + maxLinesPerScreen, lines.Length - 1);
			string text = BookReader.Text;
            for (int i = topScreenLine, j = 0; i < bottomScreenLine; i++, j++)
            {
                string s = text.Substring(lines[i], lines[i + 1] - lines[i]);
                s = s.Trim();
                // Only currLine - 2 and currLine - 1 are highlighted. Since the scroll value rises
                // after each chunk, these are the line just spoken and the one before it.
                if (i <= currLine - 3 || i >= currLine)
                {
                    GUI.skin.label.normal.background = NormalTexture;
                    GUI.color = new Color(1, 1, 1, 0.75f);
                }
                else
                {
                    GUI.skin.label.normal.background = HighlightTexture;
                    GUI.color = new Color(1, 1, 1, 1);
                }
                // Labels start 35 pixels below the top of the scrollbar and leave 22 pixels on
                // each side.
                GUI.Label(new Rect(22, j * lineHeight + rect.y + 35, Screen.width - 44, lineHeight), s);
            }
			GUI.skin = oldSkin;
			// A chunk is sent only when speech is idle and at least readRate seconds have passed
			// since the last send.
			if (IsReading && Time.time > nextReadTime && !Module_BookReader_Settings.IsSpeaking())
            {
                nextReadTime = Time.time + readRate;
				// When the last line is reached there is no following line offset to read to, so
				// reading stops.
				if (currLine < lines.Length - 1)
				{
                    int textStart = textIndex;
					int n1 = text.Length;
					int n2 = lines [currLine + 1];
					// The chunk runs from textIndex to the start of the line after currLine.
					int textLength = n2 - textIndex;
					string s = text.Substring(textStart, textLength);
					// Except near the end, the chunk is cut just before its last punctuation mark
					// so speech breaks at a pause. The rest is carried into the next chunk through
					// textIndex, and if no mark is found the whole chunk is kept.
					if (currLine < lines.Length - 2)
					{
						textLength--;
						while (textLength > 0 && !".,?:;![]{}()".Contains(s[textLength].ToString()))
						{
							textLength--;
						}
						if (textLength <= 0)
						{
							textLength = s.Length;
						}
						textIndex += textLength;
						s = s.Substring(0, textLength);
					}
					s = RemoveAnnoyances(s);
                    Module_BookReader_Settings.Speak(s);
					ScrollValue.v++;
                    DateTime curr = DateTime.Now;
                    TimeSpan ts0 = curr.Subtract(StartTime);
                    // Extrapolates from time per character read: 60 s elapsed for 600 characters
                    // out of 6000 gives a total estimate of 600 s. The guard skips stats until
                    // some text has been read.
                    int denom = textIndex - SelectionStart;
                    if (denom > 0)
                    {
                        TimeSpan ts = new TimeSpan(ts0.Ticks * textIndex / denom);
                        TimeSpan ts1 = new TimeSpan(ts0.Ticks * (n1 - textIndex) / denom);
                        TimeSpan ts2 = new TimeSpan(ts0.Ticks * n1 / denom);
                        Stats.v = "Current Reading Duration: " + ts0.ToString_s() +
							" Reading Time: " + ts.ToString_s() + " / " + ts2.ToString_s() + ", " + (textIndex * 100 / n1) + "%" +
							", Remaining Reading Time: " + ts1.ToString_s();
                    }
				}
				else
				{
					IsReading = false;
					Method_Read.Name = "Read";
				}
			}
		}
		return b;
	}

	/// <summary>
	/// Cleans a chunk for speech in two passes. The first keeps letters, digits, punctuation and
	/// whitespace, drops everything inside brackets along with the brackets, turns '-' and '*' into
	/// spaces and removes quote marks. The second drops any run of digits directly followed by a
	/// letter. Example: "see (fig 3) page 12b" becomes "see  page b".
	/// </summary>
	public string RemoveAnnoyances(string s)
	{
		bool b = true;
		StringBuilder sb = new StringBuilder();
		bool IsExcluded = false;
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			if (Char.IsDigit(c) || Char.IsLetter(c) || Char.IsPunctuation(c) || Char.IsWhiteSpace(c))
			{ 
				if ("([{<".Contains(c.ToString()))
				{
					IsExcluded = true;
				}
				if (")]}>".Contains(c.ToString()))
				{
					IsExcluded = false;
				}
				else if (!IsExcluded)
				{
					if (c == '-' || c == '*')
					{
						c = ' ';
					}
					if (c != '"' && c != '\'')
					{
						sb.Append(c);
					}
				}
			}
		}
		s = s.Replace('_', ' ');
		s = sb.ToString();
		s = s.Replace('_', ' ');
		s = s.Trim();
		if (b)
		{
			sb = new StringBuilder();
			bool WasADigit = false;
			StringBuilder sbDigits = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (Char.IsDigit(c))
				{
					WasADigit = true;
					sbDigits.Append(c);
				}
				else if (WasADigit)
				{
					WasADigit = false;
					if (!Char.IsLetter(c) && c != '"')
					{
						sb.Append(sbDigits.ToString());
					}
					sb.Append(c);
					sbDigits = new StringBuilder();
				}
				else
				{
					sb.Append(c);
				}
			}
			// Digits at the very end of the chunk are kept.
			if (WasADigit)
			{
				sb.Append(sbDigits.ToString());
			}
		}
		s = sb.ToString().Trim();

		return s;
	}
}
