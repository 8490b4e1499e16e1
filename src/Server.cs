/*
 * Defines a holder for a method call made by reflection, plus two tabs of a multi-user server.
 * Server groups log, application, user and account tabs. When its GUI starts, it points the
 * project tab at the RSE project and locks the layout. Server_Accounts keeps the account rows with
 * their show and filter settings, moves them to and from the clipboard as tab-separated text, and
 * sends key or message mail to rows that are both selected and shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LorriMex;

/// <summary>
/// Describes one reflective call: target object, MethodInfo and name, arguments with their types,
/// and a slot for the result. noWait starts as true.
/// </summary>
public class RMethod
{
	public object			methodClass;
	public System.Reflection.MethodInfo	method;
	public string			methodName;
	public object[]			args;
	public Type[]			argTypes;
	public object			result;
	public bool				noWait = true;
}
[RAtt(ERAtt.Name, "Server", ERAtt.Description, "Multi-user network server tab")]
[Serializable]
public class Server : RTab
{
	public	Server_Log		Log;
	public	Server_Apps		Apps;
	public	Server_Users	Users;
	public	Server_Accounts	Accounts;

	public Server()
	{
	}
	public override void	StartGui()
	{
		base.StartGui();
		Pkg.Project.Tcp.ProjectCombo.v = "RSE";
		Pkg.Project.Tcp.ValueChanged(Pkg.Project.Tcp.ProjectCombo, null, true);
		// A new work folder has no RSE project yet: it is added, as typing its name would, and selected by its place.
		if (Array.IndexOf(Pkg.Project.Tcp.ProjectCombo.List.itemNames, "RSE") < 0)
			Pkg.Project.Tcp.ProjectCombo.AddItem("RSE", string.Empty);
		// Selection goes by the index looked up after the add, so it lands on RSE whether the item
		// already existed or was just appended.
		Pkg.Project.Tcp.ComboItemSelected(Pkg.Project.Tcp.ProjectCombo, Array.IndexOf(Pkg.Project.Tcp.ProjectCombo.List.itemNames, "RSE"));
		// The first sub-tab is selected in both the package and this tab, the project tab is
		// hidden, and collapsing is turned off for package, project and server.
		Pkg.selectedTabI = 0;
		tabIndex = 0;
		Pkg.Project.CanShow = false;
		Pkg.Project.Description = "Project tab for loading and saving projects";
		Pkg.CanUnExpand = Pkg.Project.CanUnExpand = CanUnExpand = false;
	}
}
[RAtt(ERAtt.Name, "Accounts", ERAtt.Description, "User accounts")]
[Serializable]
public class Server_Accounts : RTab
{
	/// <summary>
	/// Both settings lists are used only through their first item, which showFields and showFilters
	/// below return.
	/// </summary>
	[RAtt(ERAtt.Name, "Show", ERAtt.Description, "Items to show in Accounts grid", ERAtt.CanAddItems, false)]
	public REntryList	ShowFields;
	[RAtt(ERAtt.Name, "Filter", ERAtt.Description, "Items to filter in Accounts grid", ERAtt.CanAddItems, false)]
	public REntryList	ShowFilters;
	[RAtt(ERAtt.Name, "Accounts", ERAtt.Description, "List of user accounts")]
	public REntryList	Accounts;
	[RAtt(ERAtt.Name, "Copy Accounts", ERAtt.Description, "Copy accounts to clipboard")]
	[HideInInspector]
	public REntryMethod	Method_CopyAccounts;
	[RAtt(ERAtt.Name, "Paste Accounts", ERAtt.Description, "Paste accounts from clipboard (in Excel, first select a table of X-Y points and select Edit->Copy, then press this)")]
	[HideInInspector]
	public REntryMethod	Method_PasteAccounts;
	[RAtt(ERAtt.Name, "Email Key to Selected", ERAtt.Description, "Send access key by email to all selected accounts shown in list")]
	public REntryMethod	Method_EmailKey;
	[RAtt(ERAtt.Name, "Email Subject")]
	public REntryString	EmailSubject;
	[RAtt(ERAtt.Name, "Email Body", ERAtt.TextArea)]
	public REntryString	EmailBody;
	[RAtt(ERAtt.Name, "Email Message to Selected", ERAtt.Description, "Send message by email to all selected accounts shown in list")]
	public REntryMethod	Method_EmailMessage;

	public Server_Accounts()
	{
	}
	/// <summary>
	/// Gives null when the list itself is null; otherwise it is item 0 cast, which is null if that
	/// item has another type.
	/// </summary>
	public Server_Accounts_ShowFields	showFields		{ get { return ShowFields == null ? null : ShowFields[0] as Server_Accounts_ShowFields; } }
	public Server_Accounts_FilterFields	showFilters		{ get { return ShowFilters == null ? null : ShowFilters[0] as Server_Accounts_FilterFields; } }
	public Server_Accounts_Item			Account(int i)	{ return Accounts[i] as Server_Accounts_Item; }
	public void	ResetCanShow()	{ foreach (Server_Accounts_Item s in Accounts.Items) s.resetCanShow = true; }
	public void	UpdateAppList()	{ foreach (Server_Accounts_Item s in Accounts.Items) s.applications = null; }
	public void CopyAccounts()
	{
		// The title line has six columns and starts with Email, which PasteAccounts uses to
		// recognise and skip it.
		string v = "Email\tApp\tKey\tUpgrade\tLicenses\tExpires\r\n";
		foreach (Server_Accounts_Item a in Accounts.Items)
			v = v.Append(a.Email, '\t', a.App.vStr, '\t', a.Key, '\t', a.UpgradeLevel.vStr, '\t', a.Licenses, '\t', a.Expires, "\r\n");
		RPackage.Clipboard = v;
	}
	public void PasteAccounts()
	{
		string v = RPackage.Clipboard;
		// Each existing account gets OnDestroy, last to first, before the list is cleared, so the
		// pasted text replaces all accounts.
		for (int i = Accounts.Length - 1; i >= 0; i--)
			Account(i).OnDestroy();
		if (Accounts != null && Accounts.Items != null)
			Accounts.Items.Clear();
		string[] lines = RStringExtensions.Split(v, "\r\n");
		for (int i = 0; i < lines.Length; i++)
		{
			string[] fields = lines[i].Split('\t');
			// A line needs at least five fields, and a sixth, Expires, is optional and defaults to
			// empty. Any line whose first field is Email is taken as a title line, so CopyAccounts
			// output pastes back.
			if (fields.Length >= 5 && fields[0] != "Email")
			{
				Server_Accounts_Item account = Accounts.AppendNewRowItem(this, true) as Server_Accounts_Item;
				account.Email.v = fields[0];
				// The app text is both parsed into the App entry and kept as written in AppName.
				account.App.SetVString(fields[1]);
				account.AppName.v = fields[1];
				account.Key.v = fields[2];
				account.UpgradeLevel.SetVString(fields[3]);
				account.Licenses.v = fields[4].ToInt();
				account.Expires.v = fields.Length > 5 ? fields[5] : string.Empty;
			}
		}
		// Filters are reset once, after all rows are in place.
		showFilters.ResetFilters();
	}

	public override void Load(RLoadStream b)
	{
		base.Load(b);
		// When no filter item is present, the reset is skipped.
		if (showFilters)
			showFilters.ResetFilters();
	}
	public void EmailKey()
	{
		// Only rows that are selected and also have CanShow true get mail, so a selected row with
		// CanShow false is skipped.
		foreach (Server_Accounts_Item account in Accounts.Items)
			if (account.RowSelected && account.CanShow)
				account.EmailKey();
	}
	public void EmailMessage()
	{
		foreach (Server_Accounts_Item account in Accounts.Items)
			if (account.RowSelected && account.CanShow)
				account.EmailMessage();
	}
}
