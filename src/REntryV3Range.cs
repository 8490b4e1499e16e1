/*
 * Holds three value ranges, vx, vy and vz, as an editable entry, with a V3 of limits and accessors
 * that convert between stored and shown units. StartGui fills only the limit axes that are still
 * zero from att, then loads defaults and a slider style and clamps. Ranges change through the
 * per-axis sliders in DrawSlider or through text in ChangeValue, and each change reports the
 * previous three ranges to parentTab. Save writes wx, wy and wz after the field name, and Load
 * reads them back in that order.
 */
using System;
using System.Linq;
using UnityEngine;
using LorriMex;

[Serializable]
public class REntryV3Range : REntryUnitFormat {
 public V2 vx;
 public V2 vy;
 public V2 vz;

 [HideInInspector]
 public V3 min;
 [HideInInspector]
 public V3 max;

 [HideInInspector]
 public ERSliderStyle sliderStyle;

 float conversionFactor = 1;

 public V2 wx {
  get {
   return IsUS && U.IsSI || IsSI && U.IsUS 
    ? vx / conversionFactor
    : vx;
  }
  set {
   vx = 
    IsUS && U.IsSI || IsSI && U.IsUS
    ? value * conversionFactor
    : value;
   
   // The comparison is on whole V3 limits, and the x range is then clamped between minw.x and
   // maxw.x at both ends.
   if( min < max ) {
    vx = vx.Clamp( minw.x, maxw.x );
   }
  }
 }

 public V2 wy {
  get {
   return IsUS && U.IsSI || IsSI && U.IsUS 
    ? vy / conversionFactor
    : vy;
  }
  set {
   vy =
    IsUS && U.IsSI || IsSI && U.IsUS
    ? value * conversionFactor
    : value;
   if( min < max ) {
    vy = vy.Clamp( minw.y, maxw.y );
   }
  }
 }

 public V2 wz {
  get {
   return IsUS && U.IsSI || IsSI && U.IsUS 
    ? vz / conversionFactor
    : vz;
  }
  set {
   vz =
    IsUS && U.IsSI || IsSI && U.IsUS
    ? value * conversionFactor
    : value;
   if( min < max ) {
    vz = vz.Clamp( minw.z, maxw.z );
   }
  }
 }

 public V3 minw {
  get {
   return IsUS && U.IsSI || IsSI && U.IsUS 
    ? min * conversionFactor
    : min;
  }
  set {
   min = 
    IsUS && U.IsSI || IsSI && U.IsUS
    ? value / conversionFactor
    : value;
  }
 }
 
 public V3 maxw {
  get {
   return IsUS && U.IsSI || IsSI && U.IsUS 
    ? max * conversionFactor
    : max;
  }
  set {
   max = 
    IsUS && U.IsSI || IsSI && U.IsUS
    ? value / conversionFactor
    : value;
  }
 }

 public override void ConvertToUS() {
  base.ConvertToUS();
  float fac = conversionFactor;
  vx *= fac;
  vy *= fac;
 }
 public override void ConvertToSI() {
  base.ConvertToSI();
  float fac = 1f / conversionFactor;
  vx *= fac;
  vy *= fac;
 }

 public V2 this[int i] {
  get {
   // Any index other than 0 or 1 selects the z range.
   return i == 0 ? wx : i == 1 ? wy : wz;
  } set {
   if( i == 0 ) {
    wx = value;
   } else if( i == 1 ) {
    wy = value;
   } else {
    wz = value;
   }
  }
 }

 public float this[int i, int j] {
  get {
   return i == 0 ? wx[j] : i == 1 ? wy[j] : wz[j];
  }
  set {
   // Writes the stored field directly with no clamping, unlike the wx, wy and wz setters.
   float factor = LorriMex.U.IsUS ? conversionFactor : 1;
   if( i == 0 ) {
    vx[j] = value * factor;
   } else if( i == 1) {
    vy[j] = value * factor;
   } else {
    vz[j] = value * factor;
   }
  }
 }

 /// <summary>
 /// Midpoints of the three stored ranges, without unit conversion.
 /// </summary>
 public V3 Middle() {
  return new V3( vx.Middle, vy.Middle, vz.Middle );
 }

 public override void StartGui( System.Reflection.FieldInfo f ) {
  base.StartGui( f );
  if( att != null ) {
   V3 attMin = att.Min.ToV3();
   V3 attMax = att.Max.ToV3();
   for ( int i = 0; i < 3; ++i ) {
    // An axis keeps limits set earlier and takes the attribute's limits only when both its min and
    // max are zero.
    if( min[i] == 0 && max[i] == 0 ) {
     min[i] = attMin[i];
     max[i] = attMax[i];
    }
   }

   slider = att.Slider;
   att.Val.ToV3Range( out vx, out vy, out vz );

   if( !slider || sliderStyle == ERSliderStyle.None ) {
    sliderStyle = att.SliderStyle;
    slider = sliderStyle != ERSliderStyle.None;
   }
  }
  Clamp();
 }

 /// <summary>
 /// Wide enough for three full ranges in sample text, for the format string or for the current
 /// text, whichever is widest.
 /// </summary>
 public override float GetEditW() {
  return Mathf.Max( "1234.5~1234.5, 1234.5~1234.5, 1234.5~1234.5".TextWidth(),
                    format.TextWidth(), 
                    GetVString().TextWidth() ) ;
 }

 public override void SetToDefaultValue() {
  att.Val.ToV3Range( out vx, out vy, out vz );
 }

 public override void Save( System.Reflection.FieldInfo f, RSaveStream b ) {
  b += f.Name;
  b += wx;
  b += wy;
  b += wz;
 }
 public override void Load( RLoadStream b, EREntryType prevType ) {
  wx = (V2)b;
  wy = (V2)b;
  wz = (V2)b;
  Clamp();
 }

 public override string GetVString() {
  string v = vx.x.ToString( format );
  if( vx.x != vx.y ) {
   v = v.Append( "~", vx.y.ToString( format ) );
  }

  // When vx equals both vy and vz only one range prints; otherwise all three are joined by "x", as
  // in "1~2x3x4~5".
  if( vx != vy || vx != vz ) {
   v = v.Append( "x", vy.x.ToString( format ) );
   if( vy.x != vy.y ) {
    v = v.Append( "~", vy.y.ToString( format ) );
   }

   v = v.Append( "x", vz.x.ToString( format ) );
   if( vz.x != vz.y ) {
    v = v.Append( "~", vz.y.ToString( format ) );
   }
  }

  return v;
 }

 public override EREntryType GetEntryType() {
  return EREntryType.V3Range;
 }

 protected override void DrawSlider() {
  if( !slider ) {
   return;
  }
  bool changed = false;
  V2[] prevVal = { wx, wy, wz };
  // The Short style puts the three axes side by side, each as a column; any other style gives each
  // axis its own row.
  if( sliderStyle == ERSliderStyle.Short ) {
   GUILayout.BeginHorizontal();
  }
  for ( int j = 0; j < 3; ++j ) {
   V2 prev = this[j];

   if( sliderStyle == ERSliderStyle.Short ) {
    GUILayout.BeginVertical();
   } else {
    GUILayout.BeginHorizontal();
   }

   // An axis gets sliders only when the converted limits compare as ordered.
   if( minw < maxw ) {
    bool controlHappend = false;
    for ( int i = 0; i < 2; ++i ) {
     this[j, i] = GUILayout.HorizontalSlider( this[j, i],
                                              minw[j], maxw[j]
                                              );
     if( GUI.changed && this[j, i] != prev[i] ) {
      changed = true;
      // With control held, moving one end shifts the other by the same delta, and the pair is
      // pushed back inside a limit without changing its width.
      if( RPackage.This.currentEvent.control ) {
       if( i == 0 ) {
        this[j, 1] = this[j, 1] + this[j, 0] - prev[0];
        if( this[j, 1] > maxw[j] ) {
         this[j, 0] = maxw[j] - (this[j, 1] - this[j, 0]);
         this[j, 1] = maxw[j];
        }
        // This stops the high-end slider from applying the shift a second time in the same pass
        // after the low end has already moved both.
        controlHappend = true;
       } else if( !controlHappend ) {
        this[j, 0] = this[j, 0] + this[j, 1] - prev[1];
        if( this[j, 0] < minw[j] ) {
         this[j, 1] = minw[j] + this[j, 1] - this[j, 0];
         this[j, 0] = minw[j];
        }
       }
      } else {
       // Without control, row 0 raises its high end to meet the low end and row 1 lowers its low
       // end to meet the high end.
       if ( i == 0  ) {
        if( this[j].x > this[j].y ) {
         this[j, 1] = this[j].x;
        }
       } else if( i == 1 ) {
        if( this[j, 0] > this[j, 1] ) {
         this[j, 0] = this[j, 1];
        }
       }
      }
     }
    
     MouseOverControl();
    }
   }
   
   if( sliderStyle == ERSliderStyle.Short ) {
    GUILayout.EndVertical();
   } else {
    GUILayout.EndHorizontal();
   }
  }
  if( sliderStyle == ERSliderStyle.Short ) {
   GUILayout.EndHorizontal();
  }
  // GetVString refreshes the edit text, and the false flag marks the change as coming from a
  // slider.
  if( changed ) {
   entryTextChanged = true;
   RPackage.focusedEntry = this;
   vStr = GetVString();
   parentTab.ValueChanged( this, prevVal, false );
  }
 }

 public override void ChangeValue() {
  V2[] prev = { wx, wy, wz };
  try {
   V2 x, y, z;
   vStr.ToV3Range( out x, out y, out z );
   wx = x;
   wy = y;
   wz = z;
  } catch( Exception ) {
   wx = new V2( minw.x );
   wy = new V2( minw.y );
   wz = new V2( minw.z );
  }
  Clamp();
  parentTab.ValueChanged( this, prev, true );
 }

 /// <summary>
 /// Works on raw values and limits, and any axis whose min is not below its max is left unclamped.
 /// </summary>
 void Clamp() {
  for ( int i = 0; i < 2; ++i ) {
   if( min.x < max.x ) {
    vx[i] = vx[i].Clamp( min.x, max.x );
   }
   if( min.y < max.y ) {
    vy[i] = vy[i].Clamp( min.y, max.y );
   }
   if( min.z < max.z ) {
    vz[i] = vz[i].Clamp( min.z, max.z );
   }
  }
 }
}
