/*
 * Holds the book reader's settings and reader tabs and supplies the text to read. The text is
 * loaded lazily from a named file in the module's project folder when that file exists, otherwise
 * from the settings' text entry. It is cached until the setter replaces it.
 */
using UnityEngine;
using System;
using System.IO;

using LorriMex;
using RField;

[Serializable]
[RAtt(ERAtt.Name, "BookReader", ERAtt.Description, "Module to read text with computer voice")]
public class Module_BookReader : RTab
{
    string text;

	public Module_BookReader_Settings Settings;
	public Module_BookReader_Reader Reader;

	public override ERModule ModuleType
	{
		get
		{
			return ERModule.BookReader;
		}
	}

    public string Text
    {
        get
        {
            // Loading runs only while the cache is empty, so text set through the setter is never
            // overwritten here.
            if (text.IsEmpty())
            {
                string FileName = Settings.TextFile;
                string ModulePath = RFile.ProjectPath + Name + "/";
                if (FileName.IsNotEmpty() && File.Exists(ModulePath + FileName))
                {
                    text = File.ReadAllText(ModulePath + FileName);
                }
                else
                {
                    text = Settings.Text.v;
                }
            }
            return text;
        }

        set
        {
            text = value;
        }
    }

	public override void StartGui()
	{
		base.StartGui();
		selectedTabI = 0;
	}
}
