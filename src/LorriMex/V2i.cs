/*
 * Integer 2D grid coordinate kept in a Unity Vector2 of floats. Ints are stored directly, float
 * inputs pass through RMath.Round, and the x and y properties round back to int when read.
 * Arithmetic helpers and most operators build new values through the float constructor, so their
 * results are rounded. Scaling or dividing by a float gives a V2 instead. Equality and hashing
 * compare the raw float components. Static iterators walk a rectangle in plain or serpentine
 * order, and Partition maps an index/count pair onto fixed fractional layouts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace LorriMex {
	public struct V2i {
		public Vector2 v;
		public V2i(int x, int y)	{	v.x = x; v.y = y;   }
		/// <summary>
		/// Float arguments are passed through RMath.Round, so every arithmetic helper that passes
		/// float sums or quotients here is rounded on the way in.
		/// </summary>
		public V2i(float x, float y){	v.x = RMath.Round(x); v.y = RMath.Round(y);   }
		public V2i(string x, string y){	v.x = x.ToInt(); v.y = y.ToInt();   }

		public readonly static V2i zero = new V2i(0, 0);
		public readonly static V2i XAxis = new V2i(1,0);
		public readonly static V2i YAxis = new V2i(0,1);

		public int x { get { return v.x.Round(); }  set { v.x = value; } }
		public int y { get { return v.y.Round(); }  set { v.y = value; } }
		public int Product { get {return x*y;} }

		/// <summary>
		/// These members, from GetType through SetValue, expose the value as two int columns: index
		/// 0 is x, index 1 is y. GetColumnCount reports that count.
		/// </summary>
		public Type GetType(int index)		{	return typeof(int);								}
		/// <summary>
		/// Maps index 0 to Vector2.x and 1 to Vector2.y. Any other index fails on the two-element
		/// name array.
		/// </summary>
		public System.Reflection.FieldInfo GetField (int index) {return typeof(Vector2).GetField(new[] { "x", "y" }[index]);	}
		public object GetValue(int index) 
		{
			return this[index].Round();
		}
		public string GetValueString (RAtt att, int index)
		{
			return ((int)GetValue(index)).ToString(att.Format);
		}
		public int GetColumnCount ()
		{
			return 2;
		}
		
		/// <summary>
		/// Writes into this struct and returns it boxed, so a caller working on a copy must take
		/// the new value from the return.
		/// </summary>
		public object SetValue(int index, object val)	
		{
			this[index] = val.ToInt();
			return this;
		}

		public V3 ToV3XY	{ get { return new V3(v.x, v.y, 0);	} }
		
		/// <summary>
		/// Delegates to the Vector2 indexer, so only 0 (x) and 1 (y) are accepted.
		/// </summary>
		public float this[int i]{	
			get{return v[i];}
			set{v[i] = value;}
		}

		/// <summary>
		/// Subtracts p's rounded coordinates from this value's raw floats, then rounds the
		/// distance. DistanceDbl uses both raw values and does not round.
		/// </summary>
		public int DistanceInt(V2i p)		{	return RMath.Distance(v.x-p.x, v.y-p.y).Round();		}
		public float DistanceDbl(V2i p)		{	return RMath.Distance(v.x-p.v.x, v.y-p.v.y);		}
		public float DistanceDbl2(V2i p)		{	return RMath.Distance2(v.x-p.v.x, v.y-p.v.y);		}

		/// <summary>
		/// Marker value with x = int.MaxValue. IsEmpty tests only x, converting int.MaxValue to
		/// float the same way so the two compare equal.
		/// </summary>
		public static V2i Empty { get{return new V2i(int.MaxValue, int.MinValue);} }
		public bool IsEmpty { get{return v.x == (float)Int32.MaxValue;}}

		public V2i Plus(V2i p)				{  return new V2i(v.x + p.v.x, v.y + p.v.y);				}	
		public V2i Minus(V2i p)				{  return new V2i(v.x - p.v.x, v.y - p.v.y);				}	
		public V2i Times(int val)			{  return new V2i(v.x * val, v.y * val);						}	
		public V2i Times(V2i p)				{  return new V2i(v.x * p.v.x, v.y * p.v.y);				}	
		/// <summary>
		/// Any divisor component equal to zero yields 0 for that component instead of dividing.
		/// </summary>
		public V2i Divide(V2i p)				{  return new V2i(p.v.x == 0 ? 0 : v.x / p.v.x, p.v.y == 0 ? 0 : v.y / p.v.y);				}	
		public V2i Divide(int val)				{  return (val == 0) ? new V2i (0,0) : new V2i(v.x / val, v.y / val);				}	
		/// <summary>
		/// Uses the rounded x and y, so Mag and DotAngleRadF also work on the integer coordinates.
		/// </summary>
		public int Dot(V2i a)					{  return x * a.x + y * a.y;		}
		public float DotAngleRadF(V2i a)		{  return (float)Math.Acos(Dot(a)/(Mag*a.Mag));	}
		public float Mag							{  get { return RMath.Sqrt(Dot(this)); }		}
		/// <summary>
		/// Multiplies by max, then divides by the rounded magnitude. For (3,4) with a magnitude of
		/// 5 and max 10, this gives (30,40) / 5 = (6,8).
		/// </summary>
		public V2i Scale(int max)				{  return Times(max).Divide(RMath.Round(Mag));		}

		public string ToTabString ()				{return ToString("\t");}
		public string ToString (string separator)	{return v.x.ToString() + separator + v.y.ToString();}
		public override string ToString ()			{return string.Empty+v.x+ " " +v.y;}

		public bool Equals(V2i p){	return v.x == p.v.x && v.y == p.v.y;	}
		public override bool Equals (object p) 
		{
			return p is V2i ? Equals((V2i)p) : false;
		}
		/// <summary>
		/// Hashes the space-separated text of the raw floats, which matches Equals: equal
		/// components give equal text.
		/// </summary>
		public override int GetHashCode ()			{return ToString().GetHashCode();}

		/// <summary>
		/// Visits the half-open box [start, end), with x in the outer loop and y in the inner loop.
		/// Nothing is yielded when an end component is not above its start.
		/// </summary>
		public static IEnumerable Iterate (V2i start, V2i end){
			for (int i = start.x; i < end.x; i++)for (int j = start.y; j < end.y; j++)	yield return new V2i(i,j);	
		}
		/// <summary>
		/// Iterates from zero
		/// </summary>
		public static IEnumerable Iterate (V2i end){
			for (int i = 0; i < end.x; i++) for (int j = 0; j < end.y; j++) yield return new V2i(i,j);	
		}

		/// <summary>
		/// Serpentine walk over |end.x| by |end.y| cells. When the box is wider than tall, it runs
		/// along x and reverses direction on each odd row. Otherwise, including square boxes, it
		/// runs along y and reverses on each odd column. A negative end component mirrors that axis
		/// to count - index - 1. For end (3,2): (0,0),(1,0),(2,0),(2,1),(1,1),(0,1). For end
		/// (-3,2): (2,0),(1,0),(0,0),(0,1),(1,1),(2,1).
		/// </summary>
		public static IEnumerable IterateStringLayout (V2i end){
			var iterX = Mathf.Abs (end.x);
			var iterY = Mathf.Abs (end.y);

			if (iterX > iterY) {
				for (int j = 0; j < iterY; j++) {
					if (j%2 == 0) {
						for (int i = 0; i < iterX; i++) yield return new V2i (end.v.x > 0 ? i : iterX - i - 1, end.v.y > 0 ? j : iterY - j - 1);
					} else {
						for (int i = iterX - 1; i >= 0; i--) yield return new V2i (end.v.x > 0 ? i : iterX - i - 1, end.v.y > 0 ? j : iterY - j - 1);
					}
				}
			} else {
				for (int i = 0; i < iterX; i++) {
					if (i%2 == 0) {
						for (int j = 0; j < iterY; j++) yield return new V2i (end.v.x > 0 ? i : iterX - i - 1, end.v.y > 0 ? j : iterY - j - 1);
					} else {
						for (int j = iterY - 1; j >= 0; j--) yield return new V2i (end.v.x > 0 ? i : iterX - i - 1, end.v.y > 0 ? j : iterY - j - 1);
					}
				}
			}
		}

		/// <summary>
		/// Looks up cell x (1-based) of a layout chosen by y, the cell count, and returns fixed
		/// fractions. The switch uses the rounded x and y, but the fallback formula uses the raw
		/// floats.
		/// </summary>
		public V3 Partition{
			get{
				switch (y) {
					// With one or two cells, and for any count not listed, cells are spread evenly
					// along the first axis: for y = 2, x = 1 gives (0.25, 0.5, 0.5).
					case 1://Rows
					case 2:
						return new V3 ((v.x - .5f) / (v.y), .5f, (1) / (v.y));
					case 3://Nyzma
						switch (x) {
							case 1:case 2:
								// Cells 1 and 2 sit at 0.25 and 0.75 on the first axis. Cell 3 is
								// centred beneath them.
								return new V3 ((v.x - .5f) / (v.y - 1), .25f, .5f);
							case 3:
								return new V3 (.5f, .25f * 3, .5f);
						}
					// An index not listed in an inner switch breaks out to the fallback formula.
					// For y = 4, x = 5 it returns (1.125, 0.5, 0.25).
					break;
					case 4://Matrix 2 x 2
						switch (x) {
							case 1:
								return new V3 (.25f, .25f, .5f);
							case 2:
								return new V3 (.75f, .25f, .5f);
							case 3:
								return new V3 (.25f, .75f, .5f);
							case 4:
								return new V3 (.75f, .75f, .5f);
							}
						break;
					case 5://Pyramid 3 x 3
						switch (x) {
							case 1:
								// .25f / 1.5f is 1/6, so the first axis uses 1/6, 1/2 and 5/6: the
								// centres of thirds, each 1/3 wide.
								return new V3 (.25f / 1.5f, .25f, 1 / 3f);
							case 2:
								return new V3 (.5f, .25f, 1 / 3f);
							case 3:
								return new V3 (1 - .25f / 1.5f, .25f, 1 / 3f);
							case 4:
								return new V3 (.25f, .75f, 1 / 3f);
							case 5:
								return new V3 (.75f, .75f, 1 / 3f);
						}
						break;
					case 6:
						switch (x) {//Brick
							case 1:
								return new V3 (.25f / 1.5f, .25f, 1 / 3f);
							case 2:
								return new V3 (.5f, .25f, 1 / 3f);
							case 3:
								return new V3 (1 - .25f / 1.5f, .25f, 1 / 3f);
							case 4:
								return new V3 (.25f / 1.5f, .75f, 1 / 3f);
							case 5:
								return new V3 (.5f, .75f, 1 / 3f);
							case 6:
								return new V3 (1 - .25f / 1.5f, .75f, 1 / 3f);
						}
						break;
					case 7:
						switch (x) {//Sandglass
							case 1:
								return new V3 (.25f / 1.5f, .25f / 1.5f, 1 / 3f);
							case 2:
								return new V3 (.5f				, .25f / 1.5f, 1 / 3f);
							case 3:
								return new V3 (1 - .25f / 1.5f	, .25f / 1.5f, 1 / 3f);
							case 4:
								return new V3 (.25f / 1.5f, .5f, 1 / 3f);
							case 5:
								return new V3 (.5f, .5f, 1 / 3f);
							case 6:
								return new V3 (1 - .25f / 1.5f, .5f, 1 / 3f);
							case 7:
								return new V3 (.5f, 1 - .25f / 1.5f, 1 / 3f);
						}
						break;
					case 8:
						switch (x) {//step+2
							case 1:
								return new V3 (.25f / 1.5f, .25f / 1.5f, 1 / 3f);
							case 2:
								return new V3 (.5f				, .25f / 1.5f, 1 / 3f);
							case 3:
								return new V3 (1 - .25f / 1.5f	, .25f / 1.5f, 1 / 3f);
							case 4:
								return new V3 (.25f / 1.5f, .5f, 1 / 3f);
							case 5:
								return new V3 (.5f, .5f, 1 / 3f);
							case 6:
								return new V3 (1 - .25f / 1.5f, .5f, 1 / 3f);
							case 7:
								return new V3 (1 / 3f, 1 - .25f / 1.5f, 1 / 3f);
							case 8:
								return new V3 (2 / 3f, 1 - .25f / 1.5f, 1 / 3f);
						}
						break;
					case 9:
						switch (x) {// Donational
							case 1:
								return new V3 (.25f / 1.5f, .25f / 1.5f, 1 / 3f);
							case 2:
								return new V3 (.5f				, .25f / 1.5f, 1 / 3f);
							case 3:
								return new V3 (1 - .25f / 1.5f	, .25f / 1.5f, 1 / 3f);
							case 4:
								return new V3 (.25f / 1.5f, .5f, 1 / 3f);
							case 5:
								return new V3 (.5f, .5f, 1 / 3f);
							case 6:
								return new V3 (1 - .25f / 1.5f, .5f, 1 / 3f);
							case 7:
								return new V3 (.25f / 1.5f, 1 - .25f / 1.5f, 1 / 3f);
							case 8:
								return new V3 (.5f                    , 1 - .25f / 1.5f, 1 / 3f);
							case 9:
								return new V3 (1 - .25f / 1.5f, 1 - .25f / 1.5f, 1 / 3f);
						}
						break;
					case 10:
						switch (x) {//Roof
							case 1:
								// The first four cells are centred on quarters (1/8, 3/8, 5/8,
								// 7/8) with size 1/4. The remaining six use the thirds grid.
								return new V3 (.125f, 				.25f / 1.5f, 1 / 4f);
							case 2:
								return new V3 (.125f * 3,			.25f / 1.5f, 1 / 4f);
							case 3:
								return new V3 (.125f * 5,			.25f / 1.5f, 1 / 4f);
							case 4:
								return new V3 (1f - .125f, 			.25f / 1.5f, 1 / 4f);
							case 5:
								return new V3 (.25f / 1.5f, .5f, 1 / 3f);
							case 6:
								return new V3 (.5f, .5f, 1 / 3f);
							case 7:
								return new V3 (1 - .25f / 1.5f, .5f, 1 / 3f);
							case 8:
								return new V3 (.25f / 1.5f, 1 - .25f / 1.5f, 1 / 3f);
							case 9:
								return new V3 (.5f					, 1 - .25f / 1.5f, 1 / 3f);
							case 10:
								return new V3 (1 - .25f / 1.5f	, 1 - .25f / 1.5f, 1 / 3f);
						}
						break;
				}
				return new V3 ((v.x - .5f) / (v.y), .5f, (1) / (v.y));
			}
		}

		public V2i GetMin (V2i p)			{	return new V2i(Math.Min(v.x, p.v.x), Math.Min(v.y, p.v.y));	}
		public V2i GetMax (V2i p)			{	return GetMax(p.x, p.y);	}
		public V2i GetMax (int x, int y)	{	return new V2i(Math.Max(v.x, x), Math.Max(v.y, y));	}

		/// <summary>
		/// Treats x as a lower bound and y as an upper bound, both exclusive.
		/// </summary>
		public bool Inside (int val)		{	return val > v.x && val < v.y;	}
		/// <summary>
		/// All bounds are exclusive on both axes, so a point exactly on a bound is neither Inside
		/// nor Outside.
		/// </summary>
		public bool Inside (V2i min, V2i max){	return v.x > min.v.x && v.x < max.v.x && v.y > min.v.y && v.y < max.v.y;	}
		public bool InsideX (V2i min, V2i max)	{	return v.x > min.v.x && v.x < max.v.x;	}
		public bool InsideY (V2i min, V2i max)	{	return v.y > min.v.y && v.y < max.v.y;	}
		public bool Outside (V2i min, V2i max)	{	return v.x < min.v.x || v.x > max.v.x || v.y < min.v.y || v.y > max.v.y;	}
		public bool OutsideX (V2i min, V2i max)	{	return v.x < min.v.x || v.x > max.v.x;	}
		public bool OutsideY (V2i min, V2i max)	{	return v.y < min.v.y || v.y > max.v.y;	}

		public int Max()					{return x.Max(y);}
		public int Min()					{return x.Min(y);}
		public V2i Max (V2i a)				{return new V2i(v.x.Max(a.v.x), v.y.Max(a.v.y));}
		public V2i Min (V2i a)				{return new V2i(v.x.Min(a.v.x), v.y.Min(a.v.y));}
		public V2i SwapXY ()				{return new V2i(v.y, v.x);}
		/// <summary>
		/// True on the first or last row or column of a grid sized iterN. For iterN (3,3), only
		/// (1,1) returns false.
		/// </summary>
		public bool IsBorder (V2i iterN)	{	return x == 0 || x == iterN.x-1 || y == 0 || y == iterN.y-1;	}

		public static V2i operator + (V2i a, V2i b) 	{ return new V2i(a.v.x + b.v.x, a.v.y + b.v.y); }
		public static V2i operator + (V2i a, int b) 	{ return new V2i(a.v.x + b, a.v.y + b); }
		public static V2i operator - (V2i a, V2i b) 	{ return new V2i(a.v.x - b.v.x, a.v.y - b.v.y); }
		public static V2i operator - (V2i a, int b) 	{ return new V2i(a.v.x - b, a.v.y - b); }
		public static V2i operator - (int a, V2i b) 	{ return new V2i(a - b.v.x, a - b.v.y); }
		public static V2i operator * (V2i a, V2i b) 	{ return new V2i(a.v.x * b.v.x, a.v.y * b.v.y); }
		public static V2i operator * (V2i a, int b) 	{ return new V2i(a.v.x * b, a.v.y * b); }
		/// <summary>
		/// Multiplying by a float returns a V2, so fractions are kept rather than rounded.
		/// </summary>
		public static V2 operator * (V2i a, float b) 	{ return new V2(a.v.x * b, a.v.y * b); }
		public static V2 operator * (float b, V2i a) 	{ return new V2(a.v.x * b, a.v.y * b); }
		public static V2i operator * (int a, V2i b) 	{ return b * a; }
		/// <summary>
		/// Dividing by zero returns V2i.zero instead of dividing.
		/// </summary>
		public static V2i operator / (V2i a, int b) 	{ return b == 0 ? V2i.zero : new V2i(a.v.x / b, a.v.y / b);	}
		public static V2 operator / (V2i a, float b) { return b == 0 ? V2.zero : new V2(a.v.x / b, a.v.y / b);	}
		/// <summary>
		/// Divides raw components by b's rounded x and y. Any zero divisor component gives 0.
		/// </summary>
		public static V2 operator / (V2i a, V2i b) 	{ return new V2(b.x == 0 ? 0 : a.v.x / b.x, b.y == 0 ? 0 : a.v.y / b.y); }
		public static V2 operator / (Vector2 a, V2i b) { return new V2(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y); }
		public static V2i operator / (int a, V2i b)	{ return new V2i(b.v.x == 0 ? 0 : a / b.v.x, b.v.y == 0 ? 0 : a / b.v.y); }
		public static explicit operator V2 (V2i a)	{ return new V2(a.v.x, a.v.y); }

		/// <summary>
		/// Compares raw float components through Equals.
		/// </summary>
		public static bool operator == (V2i a, V2i b) 	{ return a.Equals(b);	}
		public static bool operator != (V2i a, V2i b) 	{ return !a.Equals(b);	}
	}
}
