/*
 * Places house models on the surface and lets the user add, select, drag and delete them with the
 * mouse while the houses tab is selected. Each house row puts an instantiated prefab at its
 * vertex, turned about the vertical axis, and adds a marker sphere drawn by the package. On each
 * GUI pass the houses tab refreshes every row, casts the mouse ray against the terrain and marker
 * layers, and edits the row list. A house's list change redraws its own sphere and passes on to
 * the structures tab, while the houses tab renumbers rows and redraws all spheres. Selecting the
 * structures tab turns the camera walker and rotator on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorriMex;
using UnityEngine;

/// <summary>
/// Structures
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Structures", ERAtt.Description, "RSurface structures, such as houses, buildings, bridges, etc.")]
public class Surface_Structures : RTab
{
	public Surface_Structures_Houses Houses;

	/// <summary>
	/// Null when the parent tab is not an RSurface.
	/// </summary>
	public RSurface surface { get { return ParentTab as RSurface; } }

	public override void UpdateGui()
	{
		base.UpdateGui();

		// Switches the camera controls on only while the walker is off, and leaves them alone once
		// it is running.
		if (IsSelected() && !Pkg.cameraWalker.enabled)
		{
			Pkg.cameraWalker.enabled = true;
			Pkg.cameraRotator.enabled = true;
			Pkg.cameraRotator.AllowFire = true;
		}
	}
}

/// <summary>
/// House (single)
/// </summary>
[Serializable]
public class Surface_Structures_House : RTab, IV3
{
	/// <summary>
	/// Prefabs picked with HouseType.v as the index, so there must be an entry for each index the
	/// dropdown can give.
	/// </summary>
	public List<GameObject> houseList;
	/// <summary>
	/// The model built for this row and parented to its transform. It is created in UpdateSphere
	/// when missing and replaced when a type change is saved.
	/// </summary>
	GameObject house;


	[RAtt(ERAtt.Name, "Type", ERAtt.Description, "House type", ERAtt.Val, "House_1",
		ERAtt.DropDownListItems, "GetHouseTypes")]
	public REntryDropDownList HouseType;

	public string[] GetHouseTypes()
	{
		// These names fill the type dropdown, and the value HouseType.v is used to index
		// houseList.
		return new string[] { "House_1", "House_2", "House_3", "House_4", "House_6" };
	}


	[RAtt(ERAtt.Name, "V",
		ERAtt.Description, "Vertex with X (east-west), Y (elevation) and Z(north-south) coordinates (Press . [period] to add point with mouse)",
		ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0")]
	public REntryV3 V;
	public REntryV3 EntryV3 { get { return V; } }
	/// <summary>
	/// Reads and writes the vertex through the entry's w field, which UpdateSphere uses as the
	/// model's world position.
	/// </summary>
	public V3 V3 { get { return EntryV3.w; } set { EntryV3.w = value; } }


	[RAtt(ERAtt.Name, "{q}",
		ERAtt.Description, "Spin rotation angle",
		ERAtt.Unit, "^o", ERAtt.Format, "0.00", ERAtt.MinMax, -180, 180, ERAtt.Val, 0, ERAtt.Slider)]
	public REntryFloat RotY;

	/// <summary>
	/// Walks up from the owning row list to the houses tab, then to the structures tab; either is
	/// null when the row is in no list.
	/// </summary>
	public Surface_Structures structures { get { return houses == null ? null : houses.ParentTab as Surface_Structures; } }
	public Surface_Structures_Houses houses { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as Surface_Structures_Houses; } }
	public GameObject sphere { get; set; }

	public override void OnListChange()
	{
		base.OnListChange();
		// Redraws this row first, then lets the structures tab react.
		UpdateSphere();
		if (structures != null)
			structures.OnListChange();
	}

	public override void StartGui()
	{
		base.StartGui();
		// Child objects that carry an RTab and are row items, disabled or inactive are kept and
		// marked as row items. Every other child is destroyed, and sphere is then cleared so the
		// next UpdateSphere draws a fresh one.
		foreach (Transform tr in transform)
		{
			RTab tab = tr.gameObject.GetComponent<RTab>();
			if (tab != null) { if (tab.isRowItem || !tab.enabled || !tab.gameObject.activeSelf) { tab.isRowItem = true; continue; } }
			GameObject.Destroy(tr.gameObject);
		}
		sphere = null;
	}

	public void UpdateSphere()
	{
		// Does nothing while the package is missing, this tab is loading, or the package is
		// loading or starting.
		if (Pkg == null || isLoading || RPackage.IsLoading || RPackage.InStart)
			return;
		bool isSel = IsSelected();
		// The sphere size doubles while the tab is selected, 0.6 against 0.3.
		float sw = isSel ? 0.6f : 0.3f;
		float sw2 = isSel ? sw : (sw / 2);

		if (ParentEntryList != null)
		{
			// Magenta marks a selected row while the tab is selected, and the delete and drag-end
			// code in DrawGui2 test for this exact color.
			var color = isSel && RowSelected ? Color.magenta : Color.yellow;
			sphere = Pkg.DrawSphere(sphere, transform, V,
				sw, color, 10);
			// Spheres show only while the tab is selected.
			sphere.Active(isSel);

			if (house == null)
			{
				house = GameObject.Instantiate(houseList[HouseType.v]);
				house.transform.parent = transform;
			}
			house.transform.position = V3;
			house.transform.localEulerAngles = V3.YAxis * (float)RotY;
			// The model is hidden while its row is selected.
			house.Active(!RowSelected);
		}
	}
	public override void OnDestroy()
	{
		base.OnDestroy();
		if (sphere != null)
		{
			GameObject.Destroy(sphere);
			sphere = null;
		}
	}

	bool InValueChanged;
	/// <summary>
	/// Rows that are not in their list are ignored. InValueChanged turns any nested call made
	/// during base.ValueChanged into a no-op. Both the list's tab and this row are flagged for a
	/// GUI rebuild.
	/// </summary>
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if (ParentEntryList == null)
			return;
		var items = ParentEntryList.Items;
		var i = items.IndexOf(this);
		if (i < 0 || i >= items.Count)
			return;
		if (InValueChanged)
			return;
		InValueChanged = true;
		ParentEntryList.parentTab.RebuildGui = true;
		RebuildGui = true;


		// Only a saved change of the type swaps the model: the old instance is destroyed and the
		// prefab at the new index takes its place.
		if (save && entry == HouseType)
		{
			if (house != null)
				GameObject.Destroy(house);
			house = GameObject.Instantiate(houseList[HouseType.v]);
			house.transform.parent = transform;
		}

		base.ValueChanged(entry, prevVal, save);
		InValueChanged = false;
	}



	/// <summary>
	/// Radius and Color pass through to the sphere's x scale and material color. With no sphere
	/// they read 0 and RColor.Empty and ignore writes.
	/// </summary>
	public float
		Radius { get { return sphere == null ? 0 : sphere.transform.localScale.x; } set { if (sphere != null) sphere.transform.localScale = new LorriMex.V3(value); } }
	public Color
		Color { get { return sphere == null ? LorriMex.RColor.Empty : sphere.GetComponent<Renderer>().material.color; } set { if (sphere != null) sphere.GetComponent<Renderer>().material.color = value; } }


	public override void NewItem(REntryList list)
	{
		base.NewItem(list);
		// New rows start at the origin, and the mouse placement path in DrawGui2 sets the ground
		// point right after appending.
		V.w = V3.zero;
	}

	public override void DeleteItem(REntryList list)
	{
		// The sphere goes first, then this row's own object, which takes the parented model with
		// it.
		base.DeleteItem(list);
		if (sphere != null)
		{
			GameObject.Destroy(sphere);
			sphere = null;
		}

		GameObject.Destroy(gameObject);
	}

	bool IV3.RowSelected { get { return RowSelected; } set { RowSelected = value; } }
}

/// <summary>
/// Houses
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Houses", ERAtt.Description, "List of houses to be placed on surface")]
public class Surface_Structures_Houses : RTab
{
	[RAtt(ERAtt.Name, "Houses", ERAtt.Description, "House locations and rotations")]
	public REntryList Houses;

	/// <summary>
	/// Bounds-checked lookup that returns null for an index outside the list, such as -1 from a
	/// missed marker.
	/// </summary>
	public Surface_Structures_House house(int i) { return (i >= 0 && i < Houses.Length) ? Houses[i] as Surface_Structures_House : null; }


	public override void OnListChange()
	{
		base.OnListChange();
		BuildSpheres();
	}
	public virtual void BuildSpheres()
	{
		// Renumbers rows to their list position and redraws every sphere. It then pushes an
		// unsaved value change through the first row and links any row missing its list back to
		// Houses.
		for (int j = 0; j < Houses.Items.Count; j++)
			Houses.Items[j].tabIndex = j;

		foreach (IV3 iV3 in Houses.Items)
			iV3.UpdateSphere();
		if (Houses.Length > 0)
			house(0).ValueChanged(house(0).V, null, false);

		foreach (RTab i in Houses.Items)
		{
			if (i.ParentEntryList == null)
				i.ParentEntryList = Houses;
		}
	}

	/// <summary>
	/// Mouse state kept across passes: leftMouse0 is the previous pass's button state, so
	/// leftMouseClick is true only on the pass where the button goes down. leftMouseDrag stays set
	/// while a selection is moved from clickP.
	/// </summary>
	private bool leftMouseDrag, leftMouseClick, leftMouse0;
	private V3 clickP;
	public bool LeftMouse() { return Input.GetMouseButton(0); }
	public bool RightMouse() { return Input.GetMouseButton(1); }
	public override void DrawGui2()
	{
		base.DrawGui2();

		if (Houses == null)
			return;

		// Every row is refreshed even when the tab is not selected, and in that case its sphere is
		// hidden.
		foreach (Surface_Structures_House house in Houses.Items)
			house.UpdateSphere();

		if (!IsSelected()) return;


		// Walks backwards so each deletion leaves the indices still to be checked in place; a
		// sphere exactly at the origin marks a row to drop.
		for (int i = Houses.Length - 1; i >= 0; i--)
		{
			IV3 iv3 = Houses[i] as IV3;
			if (iv3 != null && iv3.sphere != null && iv3.sphere.transform != null && iv3.sphere.transform.position.IsZero())
				Houses.DeleteItem(i);
		}


		Event currentEvent = Pkg.currentEvent;
		if (currentEvent != null)
		{
			Camera cam = Pkg.mainCamera.GetComponent<Camera>();
			Vector2 p = currentEvent.mousePosition;
			// Event coordinates run top-down while ScreenPointToRay expects bottom-up pixels, so y
			// is flipped: at 1080 px high, y 100 becomes 980.
			p.y = cam.pixelHeight - p.y;
			Ray ray = cam.ScreenPointToRay(p);
			RaycastHit hit;

			// Layer 8 is hit first for the ground point, and layer 10 only after it for a house marker.
			var hitGround = Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << RPackage.terrainLayer);
			V3 groundP = hitGround ? (V3)hit.point : V3.Empty;

			// The marker cast reuses hit, so afterwards hit describes the marker; it is skipped
			// when the ground was missed.
			var hitMarker = hitGround ? Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << 10) : false;
			V3 markerP = hitMarker ? (V3)hit.point : V3.Empty;
			// Finds the row whose sphere is the hit collider's object, or -1 when none matches.
			int markerI = hitMarker ? Houses.Items.Select(a => ((IV3)a).sphere).ToList().IndexOf(hit.collider.gameObject) : -1;

			leftMouseClick = LeftMouse() && !leftMouse0;
			leftMouse0 = LeftMouse();
			// All editing needs the period key held and no GUI control active.
			if (GUIUtility.hotControl == 0 && Input.GetKey(KeyCode.Period))
			{
				if (leftMouse0)
				{
					if (hitGround)
					{
						if (leftMouseClick)
						{
							if (hitMarker)
							{
								var sel = markerI >= 0 && markerI < Houses.Length ? Houses.Items[markerI].RowSelected : false;
								// Ctrl toggles one row. Shift on an unselected marker selects back
								// from it to the nearest selected row, and on a selected one
								// clears every row after it. A plain click on an unselected marker
								// makes it the only selection, and on a selected marker starts a
								// drag.
								if (currentEvent.control)
								{
									if (markerI >= 0 && markerI < Houses.Length)
										Houses.Items[markerI].RowSelected = !Houses.Items[markerI].RowSelected;
								}
								else if (currentEvent.shift)
								{
									if (!sel)
									{
										for (int i = markerI; i >= 0 && !Houses.Items[i].RowSelected; i--)
											Houses.Items[i].RowSelected = true;
									}
									else
									{
										for (int i = markerI + 1; i < Houses.Length; i++)
											Houses.Items[i].RowSelected = false;
									}
								}
								else
								{
									if (!sel)
									{
										for (int i = 0; i < Houses.Length; i++)
											Houses[i].RowSelected = false;
										if (markerI >= 0 && markerI < Houses.Length)
											Houses.Items[markerI].RowSelected = true;
									}
									else
									{
										clickP = groundP;
										leftMouseDrag = true;
									}
								}
							}
							else
							{
								// Clicking open ground, unless the pointer is over a GUI control,
								// appends a row at the ground point, makes it the only selection
								// and starts dragging it.
								if (!RPackage.This.mouseOverControl)
								{
									IV3 iv3 = Houses.AppendNewRowItem(this, true) as IV3;
									iv3.V3 = groundP;
									for (int i = 0; i < Houses.Length; i++)
										Houses[i].RowSelected = false;
									iv3.RowSelected = true;
									clickP = groundP;
									leftMouseDrag = true;
								}
							}

							BuildSpheres();
						}
						else if (LeftMouse() && leftMouseDrag)
						{
							// Moves every selected row by the ground distance since the last pass,
							// then moves clickP up so the next step is relative. A move from
							// (5,0,5) to (6,0,5) shifts each row by (1,0,0).
							var v3 = groundP - clickP;
							foreach (var i in Houses.Items)
							{
								if (i.RowSelected)
									((IV3)i).V3 = ((IV3)i).V3 + v3;
							}
							clickP = groundP;
							BuildSpheres();
						}
					}
				}
				else if (currentEvent.keyCode == KeyCode.Delete && currentEvent.type != EventType.Used)
				{
					// deleteKeyUsed flips on each Delete event handled here, so deletion runs on
					// every other event. Rows with a magenta sphere are removed last to first,
					// after a saved change on the first row.
					if (!deleteKeyUsed && Houses.Length > 0)
					{
						house(0).ValueChanged(house(0).V, null, true);
						for (int i = Houses.Length - 1; i >= 0; i--)
						{
							var house = Houses[i] as Surface_Structures_House;
							if (house.sphere != null && house.sphere.GetComponent<Renderer>().material.color == Color.magenta)
							{
								Houses.DeleteItem(i);
							}
						}
					}
					deleteKeyUsed = !deleteKeyUsed;
					currentEvent.Use();
					Calc();
				}
			}
			// Releasing the button ends a drag; the move is saved through a row, and Calc runs,
			// only when the pointer is over a magenta marker.
			if (!LeftMouse() && leftMouseDrag)
			{
				leftMouseDrag = false;
				if (hitMarker && house(markerI) != null && house(markerI).sphere.GetComponent<Renderer>().material.color == Color.magenta)
				{
					house(markerI).ValueChanged(house(markerI).V, null, true);
					Calc();
				}
			}
		}
	}
}
