/*
 * Records a short microphone clip after a chirped countdown and reduces it to one min/max and
 * slope value per display column. It then finds the bow-release and impact sound spikes in those
 * values and turns the time between them into an arrow speed. Collect_Coroutine fills the
 * per-column arrays, and CalcTriggers reads them to set the trigger columns and the speed.
 * CalcAxis then lays out the axes and plane and calls DrawSignal, which paints the texture and the
 * speed label. Shoot_Coroutine is a separate live view that scrolls looping microphone input
 * across the same texture. The Actions button labels double as run state, compared and reset by
 * the coroutines and the stop handlers.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Shoot", ERAtt.Description, "Sonic chronograph to measure speed of arrow")]
public class RChronograph : RTab
{
	// Main Variables
	public GameObject mainCamera;

	/// <summary>
	/// Buffer for one read of raw microphone samples; Collect_Coroutine sizes it to freq/100 and
	/// Shoot_Coroutine to 1378.
	/// </summary>
	private float[] samples;
	/// <summary>
	/// Lowest and highest sample seen in each of the w display columns; they start at 1 and -1 so
	/// the first sample of a column replaces both.
	/// </summary>
	private float[] samples_min;
	private float[] samples_max;
	/// <summary>
	/// Per-column moving average of the absolute sample-to-sample change, doubled and clamped to
	/// [-1, 1]; samples_dval2 holds twice the change of that value from the previous column, also
	/// clamped.
	/// </summary>
	private float[] samples_dval;
	private float[] samples_dval2;

	public MonoBehaviour Wind;
	public MonoBehaviour Temperature;
	public MonoBehaviour Distance;
	public MonoBehaviour Help;
	public MonoBehaviour Arrow_Tab;

	[RAtt(ERAtt.Name, "Settings", ERAtt.Description, "Signal settings", ERAtt.CanAddItems, false)]
	public REntryList Settings;

	[RAtt(ERAtt.Name, "Actions", ERAtt.Description, "Signal actions", ERAtt.CanAddItems, false, ERAtt.HideHeaders)]
	public REntryList Actions;

	/// <summary>
	/// Column indices where the bow and arrow spikes were found; 0 means none, since the trigger
	/// search starts at column 1 and DrawSignal tests for &gt; 0.
	/// </summary>
	private int bowTriggeredI;
	private int arrowTriggeredI;

	private bool bowTriggered;
	public  bool arrowTriggered;

	public  float currentArrowTime;

	/// <summary>
	/// Texture height in pixels, taken from the signal plane's aspect; with the scale CalcAxis sets
	/// (4.8 by 1.6) it is round(1000 * 1.6 / 4.8) = 333.
	/// </summary>
	private int h;

	public  GameObject SignalPlane;
	private Texture2D tex;
	private Color32[] pixels;
	private RText3D vText3D;

	/// <summary>
	/// Recording length in seconds; a clip holds freq * duration samples spread over w columns.
	/// </summary>
	private int duration = 1;

	private int freq = 44100;
	/// <summary>
	/// Number of display columns and the texture width; CalcTriggers and DrawSignal both index the
	/// per-column arrays 0..w-1.
	/// </summary>
	private int w = 1000;

	/// <summary>
	/// Full-scale amplitude used to normalise samples in DrawSignal and to set the value range in
	/// CalcAxis.
	/// </summary>
	private float maxSampleY = 1f;

	// RChronograph
	public RChronograph_Wind wind             {get {return Wind as RChronograph_Wind;}}
	/// <summary>
	/// This and the neighbouring properties cast the serialized references to their tab types,
	/// giving null when the object is of another type.
	/// </summary>
	public RChronograph_Temperature temperature {get {return Temperature as RChronograph_Temperature;}}
	public RChronograph_Distance distance       {get {return Distance as RChronograph_Distance;}}
	public RChronograph_Help help               {get {return Help as RChronograph_Help;}}
	public RChronograph_Arrow_Tab arrowTab       {get {return Arrow_Tab as RChronograph_Arrow_Tab;}}

	/// <summary>
	/// First item of each one-item list, or null when the list is empty; callers below use these
	/// without null checks, so the lists must hold their item.
	/// </summary>
	public RChronograph_Settings   settings    {get {return Settings.Length == 0 ? null : Settings.Items[0] as RChronograph_Settings;}}
	public RChronograph_Actions    actions      {get {return Actions.Length == 0 ? null : Actions.Items[0] as RChronograph_Actions;}}

	public void Shoot()
	{
		StartCoroutine(Shoot_Coroutine());
	}

	public void StopShoot()
	{
		// Resetting the label is the stop signal: CheckShootStop in Shoot_Coroutine sees shootName
		// on its next frame and ends the microphone.
		actions.Method_Shoot.Name = RChronograph_Actions.shootName;
	}

	void OnAudioFilterRead(float[] data, int channels)
	{
		if (data == null || data.Length == 0)
		{
			return;
		}

		// Only forwards the channel count to RBase.W; the buffer is left untouched.
		RBase.W(channels);
	}

	public void Collect()
	{
		// Started by name so StopCollect can stop it with StopCoroutine(string), which only halts
		// coroutines started through the string overload.
		StartCoroutine("Collect_Coroutine");
	}

	public void StopCollect()
	{
		StopCoroutine("Collect_Coroutine");
	}
		
	/// <summary>
	/// Runs the countdown and records duration seconds from the default microphone into the
	/// AudioSource clip. It then reduces the clip to per-column values, calls CalcTriggers and
	/// replays the clip. The Collect label shows the current phase and is set back to startName at
	/// the end.
	/// </summary>
	public IEnumerator Collect_Coroutine()
	{
		// Free version: one shot every 24 hours, on every platform (DrawGui2 names the Actions list).
		if (RTab.Pkg.Package == ERPackage.Android_Chronograph_Free &&
			!Actions.Name.Contains("shot allowed"))
		{
			// Ends before any countdown or recording, leaving the Collect label unchanged.
			yield break;
		}
		AudioSource audio = RTab.Pkg.GetComponent<AudioSource>();

		// Countdown in whole seconds; zero or less skips the loop and goes straight to the final
		// chirp.
		int delay = settings.delay.Round();

		for (int i=delay; i>=1; i--)
		{
			actions.Method_Collect.Name = "Delay " + i;

			// In the last two seconds, i+1 chirps are played and then a shorter wait follows: i =
			// 2 plays three chirps and waits 0.4 s, and i = 1 plays two and waits 0.6 s.
			if (i <= 2)
			{
				for (int j=0; j<i+1; j++)
				{
					yield return StartCoroutine(RTab.Pkg.PlayChirp_Coroutine());
				}
				yield return new WaitForSeconds(1f - (0.2f * (i+1)));
			}
			else
			{
				yield return new WaitForSeconds(1f);
			}
		}

		// This last chirp comes right before recording starts.
		yield return StartCoroutine(RTab.Pkg.PlayChirp_Coroutine());

		actions.Method_Collect.Name = "Record";
		yield return null;
		
		this.duration = settings.duration;

		int n = freq * duration;

		bool loop = false;

		audio.loop = false;
		// Non-looping clip of duration seconds at 44100 Hz on the default device; waiting duration
		// seconds below lets it fill before it is read.
		audio.clip = Microphone.Start(null, loop, duration, freq);
		// The clip is read in blocks of 441 samples, a hundredth of a second each.
		int smpN = freq / 100;
		samples = samples.SetLength(smpN);

		yield return new WaitForSeconds(duration);

		actions.Method_Collect.Name = "Loading";
		yield return null;

		Vector3 scale = SignalPlane.transform.localScale;
		h = (w * scale.z / scale.x).Round();

		// Samples per column, e.g. 44100 * 1 / 1000 = 44.1, so sample i falls into column (int)(i
		// / 44.1).
		float n_w = (float)n / w;

		samples_min = samples_min.SetLength(w);
		samples_min.SetValuesTo(1f);

		samples_max = samples_max.SetLength(w);
		samples_max.SetValuesTo(-1f);

		float avgSlope = 0;
		int avgValN = settings.WindowSize;
		samples_dval = samples_dval.SetLength(w);
		samples_dval2 = samples_dval2.SetLength(w);

		int samplesI = 0;
		float s0 = 0;
		int smpI0 = -1;

		// Single pass over every sample: the block buffer is refilled at block boundaries, each
		// sample widens its column's min/max envelope, and the running slope average is updated.
		for (int i=0; i<n; i++)
		{
			if (i % smpN == 0)
			{
				samplesI = 0;
				audio.clip.GetData(samples, i);
			}

			int smpI = (int)(i / n_w);

			float s = samples[samplesI];

			s.SetMin(ref samples_min[smpI]);
			s.SetMax(ref samples_max[smpI]);

			// Moving average over about avgValN samples: with avgValN = 4, avgSlope = 0.1 and a
			// jump of 0.5, it becomes (0.3 + 0.5) / 4 = 0.2.
			avgSlope = (avgSlope * (avgValN - 1) + Mathf.Abs(s - s0)) / avgValN;

			// Written once per column, on its first sample, so each column holds the slope average
			// as it stood when the column began.
			if (smpI != smpI0)
			{	
				samples_dval[smpI] = (avgSlope * 2).Clamp(-1, 1);
				
				// Column 0 has no predecessor, so samples_dval2[0] is never written here.
				if (smpI > 0)
				{
					samples_dval2[smpI] = ((samples_dval[smpI] - samples_dval[smpI-1]) * 2).Clamp(-1, 1);
				}
			}

			s0 = s;
			smpI0 = smpI;
			samplesI++;
		}

		// The trigger search must follow the loop because it reads the finished dval arrays;
		// PlayShot then replays the recorded clip.
		CalcTriggers();

		actions.PlayShot();

		actions.Method_Collect.Name = actions.startName;
	}

	/// <summary>
	/// Takes the bow spike to be the first column above a threshold three quarters of the way from
	/// the baseline to the peak. It then finds the arrow spike after the expected sound and flight
	/// delay and sets the flight time and arrowSpeed. It needs the arrays filled by
	/// Collect_Coroutine, which Recalc reuses, and it ends by calling CalcAxis to redraw.
	/// </summary>
	public void CalcTriggers()
	{
		float V_Arrow = 400; // fps
		float s       = 0; // Intermediate s-value
		int   avgValN = settings.WindowSize; // Averaging Window Size

		bowTriggered    = false;
		bowTriggeredI   = 0;
		arrowTriggered  = false;
		arrowTriggeredI = 0;

		float sMin = 0;

		// Slope or change of slope is chosen by setting; both arrays are w long.
		float[] vals = settings.UseSecondDerivative.v ? samples_dval2 : samples_dval;

		// Baseline is the largest value in the first ten columns, floored at 0 because sMin starts
		// there.
		for (int i=0; i<=9; i++)
		{
			vals[i].SetMax(ref sMin);
		}

		float sMax = vals.Max();

		// e.g. sMax = 0.8 and sMin = 0.2 give 0.65.
		float val = (3 * sMax + sMin) / 4;
		float val2 = val;

		// Speed of sound in ft/s from Fahrenheit; at 68 °F it is 1051 + 77.0 ≈ 1128 ft/s, and the
		// wind speed is added to it.
		float d = 1051 + 1.1325504f * temperature.temperature_F;
		float windSpeed = wind.wind_fps;

		float v = d + windSpeed;

		// t_bow is the time sound needs to cover the distance, and t_arrow is the flight time of a
		// 400 fps arrow, the shortest flight accepted. At 60 ft and 68 °F with no wind they are
		// about 0.053 s and 0.15 s.
		float t_bow   = distance.distance_ft / v;
		float t_arrow = distance.distance_ft / V_Arrow;

		int n = freq * duration;
		float n_w = (float)n / w;

		bool stop = false;

		for (int i=1; !stop && i<w; i++)
		{
			s = vals[i];

			if (!bowTriggered)
			{
				if (s > val)
				{
					bowTriggered  = true;
					bowTriggeredI = i;

					// The arrow threshold uses the peak from the earliest possible arrow column
					// onward. freq / n_w is columns per second (1000 at duration 1), so with the
					// times above this starts about 203 columns after the bow trigger.
					sMax = 0;

					for (int j=i + ((t_arrow + t_bow) * freq / n_w).Round(); j<w; j++)
					{
						vals[j].SetMax(ref sMax);
					}

					val2 = (3 * sMax + sMin) / 4;
				}
			}
			else if (!arrowTriggered)
			{
				if (s > val2)
				{
					// Columns to seconds: 250 columns * 44.1 / 44100 = 0.25 s, and minus t_bow
					// 0.053 that leaves 0.197 s of flight, so 60 / 0.197 ≈ 305 fps.
					int dA = i - bowTriggeredI;
					float sA = dA * n_w / freq; 

					currentArrowTime = sA - t_bow;

					// Spikes earlier than a 400 fps flight are skipped and the search goes on; if
					// none qualifies, arrowTriggered stays false and arrowSpeed keeps its old
					// value.
					if (currentArrowTime > t_arrow)
					{
						arrowTriggered  = true;
						arrowTriggeredI = i;
						actions.arrowSpeed = distance.distance_ft / currentArrowTime;
						stop = true;

						if (RTab.Pkg.Package == ERPackage.Android_Chronograph_Free)
						{
							// This timestamp restarts the 24-hour wait that DrawGui2 counts down.
							actions.LastShotTime.v = System.DateTime.Now.ToString();
						}
					}
				}
			}
		}

		CalcAxis();
	}
	
	/// <summary>
	/// Paints the per-column envelope as blue vertical bars and tints the columns at each trigger.
	/// It then uploads the texture to the plane and refreshes the speed label, and does nothing
	/// until a recording has allocated samples.
	/// </summary>
	private void DrawSignal()
	{
		if (samples == null)
		{
			return;
		}

		Texture tex0 = SignalPlane.GetComponent<Renderer>().material.mainTexture;

		// Texture and pixel buffer are reused while their size matches; reused pixels are cleared
		// to transparent white first.
		if (tex == null || tex.width != w || tex.height != h)
		{
			tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
		}

		int wh = w * h;

		if (pixels == null || pixels.Length != wh)
		{
			pixels = new Color32[wh];
		}
		else
		{
			Color32 transparentColor = new Color32(255, 255, 255, 0);

			for (int i=0; i<wh; i++)
			{
				pixels[i] = transparentColor;
			}
		}

		int N = samples.Length;
		float nSmpsI = (float)N / w;

		int smpI = 0;
		int j0 = 0;

		for (int i=1; i<w; i++)
		{
			float minS = samples_min[i] / maxSampleY;
			float maxS = samples_max[i] / maxSampleY;

			minS = Mathf.Max (minS, -1);
			maxS = Mathf.Min (maxS, 1);

			// Maps [-1, 1] onto rows 0..h: with h = 333, minS = -0.5 and maxS = 0.5 give rows 83
			// up to 249.
			int j1 = ((minS + 1) / 2 * h).Floor();
			int j2 = ((maxS + 1) / 2 * h).Floor();

			for (int j=j1; j<j2; j++)
			{
				// Column i lands at x = w - i and row j at h - j - 1, so the picture is mirrored
				// on both axes relative to the arrays.
				pixels[w - i + (h-j-1) * w] = Color.blue;
			}

			// Columns from the trigger column to about ten past it get red added; the arrow marker
			// uses a darker red.
			if (bowTriggeredI > 0 &&
			     (i - bowTriggeredI).InRange(0, 10))
			{
				for (int j=0; j<h; j++)
				{
					pixels[w - i + (h-j-1) * w] += Color.red;
				}
			}

			if (arrowTriggeredI > 0 &&
				(i - arrowTriggeredI).InRange(0, 10))
			{
				for (int j=0; j<h; j++)
				{
					pixels[w - i + (h-j-1) * w] += new Color(0.7f, 0, 0);
				}
			}
		}

		tex.SetPixels32(pixels);
		tex.Apply();
		SignalPlane.GetComponent<Renderer>().material.mainTexture = tex;

		DrawVText();
	}

	/// <summary>
	/// Sets column w - i + 1, rows j0 through j1 inclusive in either order, with rows counted
	/// upward.
	/// </summary>
	private void DrawPixels(int i, int j0, int j1, Color c)
	{
		if (j0 <= j1)
		{
			for (int j=j0; j<=j1; j++)
			{
				pixels[(h - j) * w - i + 1] = c;
			}
		}
		else
		{
			for (int j=j1; j<=j0; j++)
			{
				pixels[(h - j) * w - i + 1] = c;
			}
		}
	}

	// j0 = 1  ...  h
	private void DrawPixelCol(int i, int j0, int j1, Color c)
	{
		Color32 transparentColor = new Color32(255, 255, 255, 0);

		if (j0 <= j1)
		{
			for (int j=1; j<j0; j++)
			{
				pixels[(h - j) * w - i + 1] = transparentColor;
			}			
			
			for (int j=j0; j<=j1; j++)
			{
				pixels[(h - j) * w - i + 1] = c;
			}

			for (int j=j1; j<h; j++)
			{
				pixels[(h - j) * w - i + 1] = transparentColor;
			}
		}
		else
		{
			for (int j=1; j<j1; j++)
			{
				pixels[(h - j) * w - i + 1] = transparentColor;
			}

			for (int j=j1; j<=j0; j++)
			{
				pixels[(h - j) * w - i + 1] = c;
			}

			for (int j=j0; j<h; j++)
			{
				pixels[(h - j) * w - i + 1] = transparentColor;
			}
		}
	}

	/// <summary>
	/// True when asked to stop or when the Shoot label was reset; either way it restores the label
	/// and ends the default microphone, so the caller should quit.
	/// </summary>
	private bool CheckShootStop(bool stop = false)
	{
		if (stop || actions.Method_Shoot.Name == RChronograph_Actions.shootName)
		{
			actions.Method_Shoot.Name = RChronograph_Actions.shootName;
			Microphone.End(null);
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Live view that loops a 1 s microphone clip and, on each frame the write position moves,
	/// reads 1378 samples from the previous position. It draws them as a trace that scrolls across
	/// the texture, until StopShoot resets the label or the trace hits the top row.
	/// </summary>
	public IEnumerator Shoot_Coroutine()
	{
		AudioSource audio = RTab.Pkg.GetComponent<AudioSource>();

		actions.Method_Shoot.Name = "Listening";
		yield return null;

		duration = 1;

		int n = freq * duration;

		Vector3 scale = SignalPlane.transform.localScale;
		h = (w * scale.z / scale.x).Round();

		int wh = w * h;

		float n_w = (float)n / w;
		
		float[] data = new float[n];

		samples_min = samples_min.SetLength(w);
		samples_min.SetValuesTo(1f);
		
		samples_max = samples_max.SetLength(w);
		samples_max.SetValuesTo(-1f);
		
		int smpN = 1378;
		samples = samples.SetLength(smpN);
		
		audio.clip = Microphone.Start(null, true, duration, freq);
		int micI = Microphone.GetPosition(null);

		Texture tex0 = SignalPlane.GetComponent<Renderer>().material.mainTexture;
		
		if (tex == null || tex.width != w || tex.height != h)
		{
			tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
		}

		if (pixels == null || pixels.Length != wh)
		{
			pixels = new Color32[wh];
		}

		Color32 transparentColor = new Color32(255, 255, 255, 0);

		for (int i=0; i<wh; i++)
		{
			pixels[i] = transparentColor;
		}

		int microphonePosition0 = 0;
		int channels = audio.clip.channels;
		float zoom = 3;
		int smpI = 0;

		bool done = false;

		while (!done)
		{
			if (CheckShootStop())
			{
				yield break;
			}

			yield return null;

			int microphonePosition = Microphone.GetPosition(null);

			if (microphonePosition != microphonePosition0)
			{
				audio.clip.GetData(samples, microphonePosition0);

				int h2 = h / 2;

				int j0 = h2;
				bool stop = false;

				for (int i=1; i<w; i++)
				{
					// Trace row is the centre plus the sample scaled by three half-heights,
					// clamped to 1..h-1. With h = 333 a sample of 0.1 gives 166 + 50 = 216, and
					// samples of about 0.33 and up reach h-1.
					int j1 = (h / 2 + (samples[i] * h2 * zoom).Round()).Clamp(1, h-1);
					// smpI keeps growing across frames, so the drawing wraps around the texture
					// width.
					DrawPixelCol (smpI % w, j0, j1, Color.blue);
					j0 = j1;
					
					// A trace at the ceiling marks a loud sound, and listening stops once this
					// block is shown.
					if (j0 == h-1)
					{
						stop = true;
					}
					
					smpI++;
				}
				
				tex.SetPixels32(pixels);
				tex.Apply();
				SignalPlane.GetComponent<Renderer>().material.mainTexture = tex;

				microphonePosition0 = microphonePosition;

				// Ends the microphone and resets the label, so the next pass of the loop leaves
				// the coroutine.
				if (stop)
				{
					CheckShootStop(true);
				}
			}
		}

		actions.Method_Shoot.Name = RChronograph_Actions.shootName;
	}

	/// <summary>
	/// When an arrow was found, replaces the 3D speed label and converts fps to m/s outside US
	/// units, so 305 fps shows as 93. Otherwise it removes any old label.
	/// </summary>
	public void DrawVText()
	{
		if (arrowTriggered)
		{
			if (vText3D != null)
			{
				Destroy(vText3D.gameObject);
			}

			vText3D = new RText3D(gameObject, TextAnchor.LowerCenter);

			V3 pos = new V3(25, 15, -0.2f);

			string text = (actions.arrowSpeed * (LorriMex.U.IsUS ? 1f : 0.3048f)).ToString("0");
			vText3D.BuildText(pos, text, 1000);
		}
		else if (vText3D != null)
		{
			Destroy(vText3D.gameObject);
			vText3D = null;
		}
	}

	public override void CalcAxis()
	{
		#region Data Max/Min
		// Skipped while loading or when the tab isn't selected; SelectionChanged calls it again on
		// selection.
		if (isLoading || RPackage.IsLoading || RPackage.InStart || IsNotSelected())
		{
			return;
		}

		// World rectangle of the plot is 48 by 16 units; values span duration in milliseconds and
		// ±maxSampleY.
		Axes.minw = new V3(-24, -11f, -0.2f);
		Axes.maxw = new V3( 24,  5f, -0.2f);

		Axes.minv = new V3(0, -maxSampleY, -0.2f);
		Axes.maxv = new V3(duration * 1000, maxSampleY, -0.2f);

		Axes.minv2 = Axes.maxv2 = V3.zero;

		Axes.xTitle = "Time";
		Axes.yTitle = "Amp";
		Axes.xUnit  = "ms";
		Axes.yUnit  = "mV";

		Axes.xTitle2 = Axes.yTitle2 = null;

		#endregion


		#region Set X/Y Axis
		Axes.Calc_XYAxis(this);
		#endregion

		// Unity's plane mesh is 10 units across, so a tenth of the world size (4.8 by 1.6) makes
		// it fill the plot; this is the aspect h is taken from.
		SignalPlane.transform.localScale = (new V3(Axes.maxw.x - Axes.minw.x, 10, Axes.maxw.y - Axes.minw.y) / 10);

		SignalPlane.transform.position = ((Axes.maxw + Axes.minw) / 2);
		DrawSignal();
	}

	public override void DrawGui2()
	{
		base.DrawGui2();

		if (!IsSelected())
		{
			return;
		}

		Event current = RTab.Pkg.currentEvent;

		if (current != null)
		{
			Camera camera = RTab.Pkg.mainCamera.GetComponent<Camera>();
			Vector2 mousePos = current.mousePosition;
			// GUI mouse y counts from the top and camera pixel y from the bottom.
			mousePos.y = camera.pixelHeight - mousePos.y;

			Ray ray = camera.ScreenPointToRay(mousePos);
			RaycastHit hit;
			// Only the panel layer is hit; inside the plot the status line shows the axis
			// coordinates under the cursor.
			bool hitSomething = Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << RPackage.panelLayer);
			V2 hitPos = hitSomething ? new V2 (hit.point.x, hit.point.y) : V2.Empty;

			if (GUIUtility.hotControl == 0 && hitSomething)
			{
				RBase.Status(hitPos.Inside (Axes.minw.ToV2XY, Axes.maxw.ToV2XY) ? Axes.ToLocalXY(hitPos).ToString() : string.Empty);
			}
			else
			{
				RBase.Status(string.Empty);
			}
		}

		// Names the Actions list by what is left of the 24-hour wait, e.g. a shot 20 hours ago
		// gives "next shot in" 4 hours; Collect_Coroutine looks for "shot allowed" in that name.
		if (RTab.Pkg.Package == ERPackage.Android_Chronograph_Free)
		{
			System.DateTime lastShotTime = actions.LastShotTime.ToDateTime();
		
			System.TimeSpan timeSinceLastShot = System.DateTime.Now - lastShotTime;
			System.TimeSpan timeTilNextShot = new System.TimeSpan(24, 0, 0) - timeSinceLastShot;

			if (timeSinceLastShot.TotalHours >= 24)
			{
				Actions.SetName("Free version - 1 shot every 24 hrs - shot allowed");
			}
			else
			{
				Actions.SetName("Free version - next shot in " + timeTilNextShot.ToString_s());
			}
		}
	}

	/// <summary>
	/// On selection, switches to this tab's own camera at z = -30 and hides the terrain, the
	/// character and the previous camera. The plane and axes are shown only while selected.
	/// </summary>
	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);

		if (selected)
		{
			RTab.Pkg.terrain.gameObject.Active(false);
			RTab.Pkg.characterController.Active(false);
			RTab.Pkg.mainCamera.Active(false);
			mainCamera.Active(true);

			// The package's mainCamera now refers to this tab's camera, which DrawGui2 uses for
			// raycasts.
			RTab.Pkg.mainCamera = mainCamera;
			RTab.Pkg.mainCamera.transform.position = new V3(0, 0, -30);

			CalcAxis();
		}

		SignalPlane.Active(selected);
		Axes.gameObject.Active(selected);
	}
}
