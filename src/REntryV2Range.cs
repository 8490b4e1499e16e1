/*
 * Holds two value ranges, vx and vy, as an editable entry, each stored as a V2 whose x is the low
 * end and y the high end. The wx, wy, minw and maxw properties present these values converted by
 * conversionFactor whenever the entry's unit flag and U's disagree. StartGui takes limits,
 * defaults and slider style from att and then clamps. The entry is edited through DrawSlider or
 * through text parsed in ChangeValue, and both report the old and new values to parentTab. Save
 * writes the converted ranges and Load reads them back in the same order.
 */
using System;
using System.Linq;
using UnityEngine;
using LorriMex;

[Serializable]
public class REntryV2Range : REntryUnitFormat {
 public V2 vx;
 public V2 vy;

 [HideInInspector]
 public V2 min;
 [HideInInspector]
 public V2 max;

 [HideInInspector]
 public ERSliderStyle sliderStyle;

 /// <summary>
 /// Stored ranges are divided by this and limits are multiplied by it when the unit flags disagree;
 /// ConvertToUS multiplies vx and vy by it and ConvertToSI divides them by it.
 /// </summary>
 float conversionFactor = 1;

 public V2 wx {
  get {
   return IsUS && U.IsSI || IsSI && U.IsUS 
    ? vx / conversionFactor
    : vx;
  }
  set {
   // The incoming value is scaled back to storage units first, so the clamp below compares stored
   // values with converted limits.
   vx = 
    IsUS && U.IsSI || IsSI && U.IsUS
    ? value * conversionFactor
    : value;

   // Both ends are clamped against the x limits; skipped unless min.x < max.x.
   if( min.x < max.x ) {
    vx = new V2( vx.x.Clamp( minw.x, maxw.x ), vx.y.Clamp( minw.x, maxw.x ) );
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
   if( min.y < max.y ) {
    vy = new V2( vy.x.Clamp( minw.y, maxw.y ), vy.y.Clamp( minw.y, maxw.y ) );
   }
  }
 }

 /// <summary>
 /// Width of each range taken from the stored values, for example vx=(2,5), vy=(1,4) gives (3,3).
 /// </summary>
 public V2 Extent {
  get{ return new V2( vx.y - vx.x, vy.y - vy.x ); }
 }

 public V2 minw {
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
 
 public V2 maxw {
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
   return i == 0 ? wx : wy;
  } set {
   if( i == 0 ) {
    wx = value;
   } else {
    wy = value;
   }
  }
 }

 public float this[int i, int j] {
  get {
   return i == 0 ? wx[j] : wy[j];
  }
  // Unlike wx and wy, this setter writes the raw field directly, so no clamping happens here.
  set {
   float factor = LorriMex.U.IsUS ? conversionFactor : 1;
   if( i == 0 ) {
    vx[j] = value * factor;
   } else {
    vy[j] = value * factor;
   }
  }
 }

 public override void StartGui( System.Reflection.FieldInfo f ) {
  base.StartGui( f );
  if( att != null ) {
   min = att.Min.ToV2();
   max = att.Max.ToV2();

   slider = att.Slider;
   att.Val.ToV2Range( out vx, out vy );

   // A style already set is kept unless the slider is off or the style is None; otherwise the
   // attribute's style decides, and None turns the slider off.
   if( !slider || sliderStyle == ERSliderStyle.None ) {
    sliderStyle = att.SliderStyle;
    slider = sliderStyle != ERSliderStyle.None;
   }
  }
  // Runs last so that defaults from att are pulled inside the limits just assigned.
  Clamp();
 }

 public override void SetToDefaultValue() {
  att.Val.ToV2Range( out vx, out vy );
 }

 public override void Save( System.Reflection.FieldInfo f, RSaveStream b ) {
  b += f.Name;
  b += wx;
  b += wy;
 }

 public override void Load( RLoadStream b, EREntryType prevType ) {
  // Reads in the same order Save wrote after the name; the setters convert and clamp.
  wx = (V2)b;
  wy = (V2)b;
  Clamp();
 }

 /// <summary>
 /// Equal ends print once and an equal second range is omitted, so vx=(1,3), vy=(1,3) gives "1~3"
 /// and vx=(1,1), vy=(2,4) gives "1, 2~4" with a plain format.
 /// </summary>
 public override string GetVString() {
  string v = vx.x.ToString( format );
  if( vx.x != vx.y ) {
   v = v.Append( "~", vx.y.ToString( format ) );
  }

  if( vx != vy ) {
   v = v.Append( ", ", vy.x.ToString( format ) );
   if( vy.x != vy.y ) {
    v = v.Append( "~", vy.y.ToString( format ) );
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
  V2[] prevVal = { wx, wy };
  GUILayout.BeginHorizontal();
  for ( int k = 0; k < 2; ++k ) {
   if( sliderStyle == ERSliderStyle.Long ) {
    GUILayout.BeginVertical();
   } else {
    GUILayout.BeginHorizontal();
   }

   for ( int j = 0; j < 2; ++j ) {
    float prev = this[k, j];
    // The slider is still drawn but its result is discarded.
    if( IsReadOnly() ) {
     GUILayout.HorizontalSlider( this[k, j], minw[k], maxw[k] );
    } else {
     this[k, j] = GUILayout.HorizontalSlider( this[k, j], minw[k], maxw[k]
                                              );
     if( GUI.changed && this[k, j] != prev ) {
      // With control held both ends shift by the same delta and the width is kept at a limit: with
      // (2,5) and max 10, moving the low end to 8 gives (7,10).
      if( RPackage.This.currentEvent.control ) {
       this[k, (j + 1) %2] += this[k, j] - prev;
       if( j == 0 && this[k, 1] > maxw[k] ) {
        this[k, 0] = maxw[k] - (this[k, 1] - this[k, 0]);
        this[k, 1] = maxw[k];
       } else if ( j == 1 && this[k, 0] < minw[k] ) {
        this[k, 1] = minw[k] + this[k, 1] - this[k, 0];
        this[k, 0] = minw[k];
       }
      } else {
       // Without control, row 0 raises its high end to meet the low end and row 1 lowers its low
       // end to meet the high end.
       if ( k == 0 ) {
        if( this[k, 1] < this[k, 0] ) {
         this[k, 1] = this[k, 0];
        }
       } else if ( k == 1 ) {
        if( this[k, 0] > this[k, 1] ) {
         this[k, 0] = this[k, 1];
        }
       }
      }
      changed = true;
     }
    }
    
    MouseOverControl();
   }
   
   if( sliderStyle == ERSliderStyle.Long ) {
    GUILayout.EndVertical();
   } else {
    GUILayout.EndHorizontal();
   }
  }
  GUILayout.EndHorizontal();
  if( changed ) {
   entryTextChanged = true;
   RPackage.focusedEntry = this;
   vStr = GetVString();
   parentTab.ValueChanged( this, prevVal, false );
  }
 }

 public override void ChangeValue() {
  V2[] prev = { wx, wy };
  try {
   V2 x, y;
   vStr.ToV2Range( out x, out y );
   wx = x;
   wy = y;
  } catch( Exception ) {
   wx = new V2( minw.x );
   wy = new V2( minw.y );
  }
  Clamp();
  parentTab.ValueChanged( this, prev, true );
 }

 /// <summary>
 /// Works on raw values and limits, and an axis whose min is not below its max is left unclamped.
 /// </summary>
 void Clamp() {
  for ( int i = 0; i < 2; ++i ) {
   if( min.x < max.x ) {
    vx[i] = vx[i].Clamp( min.x, max.x );
   }
   if( min.y < max.y ) {
    vy[i] = vy[i].Clamp( min.y, max.y );
   }
  }
 }

 /// <summary>
 /// Interpolates per axis between the low and high ends, for example wx=(2,6), wy=(10,20), val 0.5
 /// gives (4,15).
 /// </summary>
 public V2 GetInvNormal( float val ) {
  V2 low = new V2( wx.x, wy.x );
  V2 hgh = new V2( wx.y, wy.y );

  return low + ( hgh - low ) * val;
 }
 public V2 GetInvNormal( V2 val ) {
  V2 low = new V2( wx.x, wy.x );
  V2 hgh = new V2( wx.y, wy.y );

  return low + ( hgh - low ) * val;
 }
}
