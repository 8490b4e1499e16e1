/*
 * Holds BookReader's voice, font and text-source settings as attribute-described entries, and
 * drives a native speech library through P/Invoke. ValueChanged sends voice, volume and rate edits
 * to the native engine and speaks feedback when the change is saved. Font, text or file edits
 * empty LinePointers, so CalcLinePointers must run again once text is present. StartGui
 * initialises the native voice and OnDisable frees it, in both cases only when the library reports
 * a voice available.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Settings", ERAtt.Description, "Packet for setting up BookReader voice settings")]
public class Module_BookReader_Settings : RTab
{
    public int voice_nb;
    /// <summary>
    /// The dropdown's entries come from the method named in the attribute, GetVoices.
    /// </summary>
    [RAtt(ERAtt.Name, "Voice", ERAtt.Description, "Select from available computer voices", ERAtt.Val, 0, ERAtt.DropDownListItems, "GetVoices")]
    public REntryDropDownList Voice;
    [RAtt(ERAtt.Name, "Volume", ERAtt.Description, "Loudness of talking voice", ERAtt.Format, "##0",
        ERAtt.Slider, ERAtt.Val, 100, ERAtt.MinMax, 0, 100)]
    public REntryInt Volume;
    [RAtt(ERAtt.Name, "Rate", ERAtt.Description, "Speed of talking voice", ERAtt.Format, "##0",
	    ERAtt.Slider, ERAtt.Val, 4, ERAtt.MinMax, -10, 16)]
    public REntryInt Rate;
    [RAtt(ERAtt.Name, "Size", ERAtt.Description, "Font Size", ERAtt.Format, "##0",
        ERAtt.Slider, ERAtt.Val, 24, ERAtt.MinMax, 10, 72)]
    public REntryInt FontSize;
    /// <summary>
    /// Entries come from GetTextFileItems; entry 0 selects the Text area instead of a file.
    /// </summary>
    [RAtt(ERAtt.Name, "Text File", ERAtt.Description, "Name of text file to read, in (BookReader.exe)/Projects/(project)/(module)/(*.txt)", ERAtt.Val, 0, ERAtt.DropDownListItems, "GetTextFileItems")]
    public REntryDropDownList TextFile;
    [RAtt(ERAtt.Name, "Clear", ERAtt.Description, "Delete all text in textbox, before pasting new text.")]
    public REntryMethod Method_ClearText;
    [RAtt(ERAtt.Name, "Text", ERAtt.Description, "Paste text to read", ERAtt.TextArea)]
    public REntryString Text;

    /// <summary>
    /// Controls whether the Test entry below is shown, through its ShowIf attribute.
    /// </summary>
    bool ShowTest;
    [RAtt(ERAtt.Name, "Test", ERAtt.Description, "Speech Test", ERAtt.ShowIf, "ShowTest", true)]
    public REntryMethod Method_SpeechTest;

    #region Voice DLL
    [DllImport("Voice_speaker.dll")]
    static extern int VoiceAvailable();

    [DllImport("Voice_speaker.dll")]
    static extern void InitVoice();

    [DllImport("Voice_speaker.dll")]
    static extern int WaitUntilDone(int millisec);

    [DllImport("Voice_speaker.dll")]
    static extern void FreeVoice();

    [DllImport("Voice_speaker.dll")]
    static extern int GetVoiceCount();

    [DllImport("Voice_speaker.dll")]
    static extern string GetVoiceName(int index);

	[DllImport("Voice_speaker.dll")]
	static extern void SetVoice(int index);

    [DllImport("Voice_speaker.dll")]
    static extern void Say(string ttospeak);

    [DllImport("Voice_speaker.dll")]
    static extern void SayAndWait(string ttospeak);

    [DllImport("Voice_speaker.dll")]
    static extern int SpeakToFile(string filename, string ttospeak);

    [DllImport("Voice_speaker.dll")]
    static extern int GetVoiceState();

    [DllImport("Voice_speaker.dll")]
    static extern int GetVoiceVolume();

    [DllImport("Voice_speaker.dll")]
    static extern void SetVoiceVolume(int volume);

    [DllImport("Voice_speaker.dll")]
    static extern int GetVoiceRate();

    [DllImport("Voice_speaker.dll")]
    static extern void SetVoiceRate(int rate);

    [DllImport("Voice_speaker.dll")]
    static extern void PauseVoice();

    [DllImport("Voice_speaker.dll")]
    static extern void ResumeVoice();
    #endregion

	/// <summary>
	/// Start offset of each wrapped line in BookReader.Text, followed by the text length; emptied
	/// whenever layout or text changes.
	/// </summary>
	public int[] LinePointers = new int[0];
	
    public Module_BookReader_Settings()
    {
    }

    public void SetVolumeRate()
    {
        // The REntryInt values are passed straight to the native int parameters.
        SetVoiceVolume(Volume);
        SetVoiceRate(Rate);
    }

    public string[] GetVoices()
    {
        // One item per native voice, each formatted as "<name>|<long name>".
        string[] items = new string[GetVoiceCount()];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = GetVoiceName(i) + "|Computer voice: " + GetVoiceName(i);
        }
        return items;
    }

    public string[] GetTextFileItems()
    {
        // Text files are looked up in a folder named after the parent tab, under the project path.
        string path = RFile.ProjectPath + ParentTab.Name + "/";
        string[] files = RFile.GetFiles(path, "*.txt");
        string[] items = new string[files.Length + 1];
        // The empty short name comes first, so file i ends up at index i + 1.
        items[0] = "|Use Text Area instead of file";
        for (int i = 0; i < files.Length; i++)
        {
            // items can also be given specific names: "<name>|<long name>"
            items[i + 1] = files[i].After(path) + "|" + files[i];
        }
        return items;
    }

    public void ClearText()
    {
        Text.v = string.Empty;
    }

    public override void UpdateGui()
    {
        base.UpdateGui();
        // Runs every frame, so a loaded clip that has stopped playing is started again.
        AudioSource audio = Pkg.mainCamera.GetComponent<AudioSource>();
		if (!audio) return;
        if (!audio.clip) return;
        if (!audio.isPlaying && audio.clip.isReadyToPlay)
            audio.Play();
    }

    public void SpeechTest()
    {
        string url = "http://www.vorbis.com/music/Hydrate-Kenny_Beltrey.ogg";
        WWW www = new WWW(url);
        AudioSource audio = Pkg.mainCamera.GetComponent<AudioSource>();

        try
        {
            audio.clip = www.audioClip;
        }
        catch (Exception e)
        {
            RBase.Write("e = " + e.ToString());
        }
    }

    /// <summary>
    /// Null when the parent tab is not a Module_BookReader.
    /// </summary>
    public Module_BookReader BookReader { get { return ParentTab as Module_BookReader; } }
    public Module_BookReader_Reader BookReader_Reader { get { return BookReader.Reader; } }

    public override void ValueChanged(REntry entry, object prevVal, bool save)
    {
        if (entry == Voice)
        {
			// The voice switches only on save; a voice whose name contains "Lili" then speaks a
			// sample phrase.
			if (save)
			{
				SetVoice(Voice);
				string v = Voice;
				if (v.Contains("Lili"))
				{
					Say("你好， 你到底在干什么？");
				}
			}
         }
        else if (entry == Volume)
        {
            // Volume applies at once, even for unsaved slider moves, but is announced only on
            // save.
            SetVoiceVolume(Volume);
			if (save)
			{
			    Speak("Volume is " + Volume);
			}
        }
        else if (entry == Rate)
        {
            SetVoiceRate(Rate);
            if (save)
            {
                Speak("Speed is " + Rate);
            }
        }
		else if (entry == FontSize)
		{
            // A new font size changes characters per line, so the old line breaks are invalid.
            LinePointers = new int[0];
		}
		else if (entry == Text)
		{
            LinePointers = new int[0];
			// The loaded text is dropped along with its line pointers.
			BookReader.Text = null;
		}
		else if (entry == TextFile)
		{
            LinePointers = new int[0];
			BookReader.Text = null;
		}
        base.ValueChanged(entry, prevVal, save);
    }

    public Vector2 CharSize()
    {
        // The 54-character sample is divided by 49, so a measured width of 490 gives 10 per
        // character.
        string s = "This is a typical sentence to measure character width.";
        float w = s.TextWidth() / (s.Length - 5);
        float h = s.TextHeight();
		return new Vector2(w, h);
    }
	
	public void CalcLinePointers()
	{
        // 22 is taken off the screen width as a margin.
        float lineWidth = Screen.width - 22;
        // The label font size is set first so that CharSize measures at the chosen size.
        GUI.skin.label.fontSize = FontSize;
        
		float charWidth = CharSize().x;
		// Rounded up: 1000 / 9.5 = 105.3 gives 106 characters.
		int charsPerLine = (lineWidth / charWidth).Ceil();
		
		List<int> list = new List<int>();
		
		string s = BookReader.Text;
		char[] a = new char[] {' ', '\n'};
		for (int i = 0; i < s.Length; )
		{
		    int n = Mathf.Min(charsPerLine, s.Length - i);
			string s1 = s.Substring(i, n);
            // Cut back to the last space or newline, keeping it, so words are not split; a chunk
            // with neither is broken hard at charsPerLine.
            int end = s1.LastIndexOfAny(a);
            if (end >= 0) s1 = s1.Substring(0, end + 1);

            // A newline inside the chunk ends the line there.
            s1 = s1.BeforeIncluding("\n");

            list.Add(i);

            // Advances at least one character, so the loop always ends.
            i += Mathf.Max(s1.Length, 1);
		}
		
		// Appends the end offset: length 250 with starts 0, 100, 200 gives 0, 100, 200, 250; empty
		// text leaves the list empty.
		if (list.Count > 0 && list[list.Count - 1] != s.Length) list.Add(s.Length);

		LinePointers = list.ToArray();
	}

    // called on initialization before DrawGui is first called
    public override void StartGui()
    {
        if (VoiceAvailable() > 0)
        {
            InitVoice();
        }
        base.StartGui();
        // Puts sample text in place when the Text entry is empty.
        if (string.IsNullOrEmpty(Text.v)) Text.v = "你好吗？";
    }

    // called on each frame after UpdateGui()
    public override bool DrawGui()
    {
        return base.DrawGui();
    }

    void OnDisable()
    {
        if (VoiceAvailable() > 0)
        {
            // Pairs with InitVoice in StartGui.
            FreeVoice();
        }
    }

    public static void Speak(string s)
    {
        // Does nothing when no voice is available or the string is empty.
        if (VoiceAvailable() > 0 && s.IsNotEmpty())
        {
            Say(s);
        }
    }

    public static void SpeakAndWait(string s)
    {
        if (VoiceAvailable() > 0 && s.IsNotEmpty())
        {
            SayAndWait(s);
        }
    }

    public static bool IsSpeaking()
    {
        // Any non-zero native state counts as speaking.
        return GetVoiceState() != 0;
    }
}
