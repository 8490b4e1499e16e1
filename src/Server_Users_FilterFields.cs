/*
 * Builds the option lists for a set of drop-down filters over the rows of a server's user list.
 * Each filter field's attribute names a getter method. Each getter fills its cached array on first
 * use with "*|All", followed by the distinct, sorted values of one property read from each
 * Server_Users_Item in the parent tab's Users.Users.Items. The caches persist until ResetFilters
 * clears them, so the options reflect the rows that existed when each list was first requested.
 * ValueChanged, when saving, flags every row to recompute its visibility before deferring to the
 * base handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Linq.Expressions;
using LorriMex;
/// <summary>
/// The filter fields related to the Server_Users tab.
/// </summary>
[Serializable]
public class Server_Users_FilterFields : RTab
{
	/// <summary>
	/// DropDownListItems names the getter that supplies the options, and the default value "*"
	/// matches the first entry of that list.
	/// </summary>
	[RAtt(ERAtt.Name, "C", ERAtt.Description, "Filter by Connected value", ERAtt.Val, "*", ERAtt.DropDownListItems, "GetConnectedItems")]
	public REntryDropDownList Connected;
	/// <summary>
	/// Fixed options that are not derived from the rows; ResetFilters restores this same array.
	/// </summary>
	public string[] connectedItems = new string[]{"*|All","true|True","false|False"};
	
	/// <summary>
	/// Despite the display name and the getter's name, the options come from each row's
	/// UpgradeLevel value.
	/// </summary>
	[RAtt(ERAtt.Name, "   Name   ", ERAtt.Description, "Filter by upgrade level", ERAtt.Val, "*", ERAtt.DropDownListItems, "GetChatNameItems")]
	public REntryDropDownList UpgradeLevel;
	public string[] chatNameItems;
	
	[RAtt(ERAtt.Name, "            Email        ", ERAtt.Description, "Filter by User's Email Address", ERAtt.Val, "*", ERAtt.DropDownListItems, "GetEmailItems")]
	public REntryDropDownList Email;
	public string[] emailItems;
	
	[RAtt(ERAtt.Name, "        IP        ", ERAtt.Description, "Filter by User's IP Address", ERAtt.Val, "*", ERAtt.DropDownListItems, "GetIPItems")]
	public REntryDropDownList IP;
	public string[] ipItems;

	[RAtt(ERAtt.Name, "            Location            ", ERAtt.Description, "Filter by User's IP Address Location (country, state, city)", ERAtt.Val, "*", ERAtt.DropDownListItems, "GetLocationItems")]
	public REntryDropDownList Location;
	public string[] locationItems;
	
	[RAtt(ERAtt.Name, "   App   ", ERAtt.Description, "Filter by Name of Application", ERAtt.Val, "*", ERAtt.DropDownListItems, "GetAppItems")]
	public REntryDropDownList App;
	public string[] appItems;
	
	[RAtt(ERAtt.Name, "   Version   ", ERAtt.Description, "Filter by Name of Version", ERAtt.Val, "*", ERAtt.DropDownListItems, "GetVersionItems")]
	public REntryDropDownList Version;
	public string[] versionItems;
	
	/// <summary>
	/// The server.
	/// </summary>
	public Server Server
	{
		get
		{
			// Resolves two levels up the tab tree through Users; each as-cast yields null when the
			// parent is of a different type.
			return Users.ParentTab as Server;
		}
	}

	/// <summary>
	/// The users.
	/// </summary>
	public Server_Users Users
	{
		get
		{
			return ParentTab as Server_Users;
		}
	}

	/// <summary>
	/// Gets the connected items.
	/// </summary>
	/// <returns>The connected items.</returns>
	public string[] GetConnectedItems()
	{
		return connectedItems;
	}

	/// <summary>
	/// Gets the chat name items.
	/// </summary>
	/// <returns>The chat name items.</returns>
	public string[] GetChatNameItems()
	{
		// Builds only when a parent Users tab exists, so without one the current cache is returned
		// unchanged.
		if (Users != null && chatNameItems.IsEmpty())
		{
			var items = new List<string>();
			items.Add("*|All");
			// Rows with values "2", "1", "2" produce {"*|All", "1", "2"}: duplicates are dropped
			// and the rest are sorted after the fixed first entry.
			items.AddRange((from a in Users.Users.Items.Select((RTab a) => {

				return (a as Server_Users_Item).UpgradeLevel.v;

			}).Distinct() orderby a select a).ToList());
			chatNameItems = items.ToArray();
		}
		return chatNameItems;
	}

	/// <summary>
	/// Gets the email items.
	/// </summary>
	/// <returns>The email items.</returns>
	public string[] GetEmailItems()
	{
		if (Users != null && emailItems.IsEmpty())
		{
			var items = new List<string>();
			items.Add("*|All");
			items.AddRange((from a in Users.Users.Items.Select((RTab a) => {

				return (a as Server_Users_Item).Email.v;

			}).Distinct() orderby a select a).ToList());
			emailItems = items.ToArray();
		}
		return emailItems;
	}

	/// <summary>
	/// Gets the IP items.
	/// </summary>
	/// <returns>The IP items.</returns>
	public string[] GetIPItems()
	{
		// Unlike the email and name getters, the parent check sits inside the build step, so
		// without a parent the cache becomes just {"*|All"} and stays that way until ResetFilters.
		if (ipItems.IsEmpty())
		{
			var items = new List<string>();
			items.Add("*|All");
			if (Users != null)
			{
				items.AddRange((from a in Users.Users.Items.Select((RTab a) => {
					
					return (a as Server_Users_Item).IP.v;
					
				}).Distinct() orderby a select a).ToList());
			}
			ipItems = items.ToArray();
		}
		return ipItems;
	}

	/// <summary>
	/// Gets the location items.
	/// </summary>
	/// <returns>The location items.</returns>
	public string[] GetLocationItems()
	{
		// Location, App and Version follow the same pattern as IP, each reading its own property
		// from every row.
		if (locationItems.IsEmpty())
		{
			var items = new List<string>();
			items.Add("*|All");
			if (Users != null)
			{
				items.AddRange((from a in Users.Users.Items.Select((RTab a) => {
					
					return (a as Server_Users_Item).Location.v;
					
				}).Distinct() orderby a select a).ToList());
			}
			locationItems = items.ToArray();
		}
		return locationItems;
	}

	/// <summary>
	/// Gets the app items.
	/// </summary>
	/// <returns>The app items.</returns>
	public string[] GetAppItems()
	{
		if (appItems.IsEmpty())
		{
			var items = new List<string>();
			items.Add("*|All");
			if (Users != null)
			{
				items.AddRange((from a in Users.Users.Items.Select((RTab a) => {
					
					return (a as Server_Users_Item).App.v;
					
				}).Distinct() orderby a select a).ToList());
			}
			appItems = items.ToArray();
		}
		return appItems;
	}

	/// <summary>
	/// Gets the version items.
	/// </summary>
	/// <returns>The version items.</returns>
	public string[] GetVersionItems()
	{
		if (versionItems.IsEmpty())
		{
			var items = new List<string>();
			items.Add("*|All");
			if (Users != null)
			{
				items.AddRange((from a in Users.Users.Items.Select((RTab a) => {
					
					return (a as Server_Users_Item).Version.v;
					
				}).Distinct() orderby a select a).ToList());
			}
			versionItems = items.ToArray();
		}
		return versionItems;
	}

	/// <summary>
	/// Value changed.
	/// </summary>
	/// <param name="entry">Entry.</param>
	/// <param name="prevVal">Previous Value.</param>
	/// <param name="save">If set to <c>true</c> save.</param>
	public override void ValueChanged (REntry entry = null, object prevVal = null, bool save = false)
	{
		// Row flags are reset only on a saving change, so edits that are not saved leave row
		// visibility as it was.
		if (save)
		{
			foreach (Server_Users_Item item in Users.Users.Items)
			{
				item.resetCanShow = true;
			}
		}
		// The flags are set before the base handler runs, so they are already in place when it
		// proceeds.
		base.ValueChanged (entry, prevVal, save);
	}

	/// <summary>
	/// Resets the filters.
	/// </summary>
	public void ResetFilters()
	{
		// Nulling the derived caches makes the next call to each getter rebuild its list from the
		// current rows.
		connectedItems = new string[]{"*|All","true|True","false|False"};
		chatNameItems = null;
		emailItems = null;
		ipItems = null;
		locationItems = null;
		appItems = null;
		versionItems = null;
	}
}
