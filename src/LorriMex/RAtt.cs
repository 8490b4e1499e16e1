using System;
using System.Collections.Generic;
using System.Reflection;

namespace LorriMex
{
    /// <summary>
    /// Editor attribute read by RTab and the REntry types. The arguments are ERAtt keys, each
    /// followed by its values up to the next key; a key with no value is a flag. A repeated key
    /// keeps its first value, so several RAtt on one member merge in declaration order.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class RAtt : Attribute
    {
        public string Name, NameChinese, Description, DescriptionUS, DescriptionChinese;
        public string Unit, UnitUS, Format, FormatUS, PreviousName, DropDownListItemsMethodName;
        public bool NameAssigned, Slider, ReadOnly, Password, TextArea, DropDownSaveRecent, IsFilename, CanBeNull, HideHeaders;
        public bool Save = true;
        public bool CanAddItems = true;
        public object Min, Max, MinUS, MaxUS, Val, ValUS;
        public int MaxDisplayN = 20;
        public ERSliderStyle SliderStyle;
        public Type EnumType;
        public List<REntryCondition> ShowIfs, ReadOnlyIfs;
        internal readonly object[] Args;
        readonly HashSet<ERAtt> set = new HashSet<ERAtt>();

        public RAtt(params object[] args)
        {
            Args = args ?? new object[0];
            for (int i = 0; i < Args.Length; )
            {
                if (!(Args[i] is ERAtt)) { i++; continue; }
                ERAtt key = (ERAtt)Args[i++];
                var vals = new List<object>();
                while (i < Args.Length && !(Args[i] is ERAtt))
                    vals.Add(Args[i++]);
                Set(key, vals);
            }
        }

        bool First(ERAtt key) { return set.Add(key); }

        static bool Flag(List<object> vals) { return vals.Count == 0 || vals[0].ToBool(); }

        /// <summary>
        /// Splits MinMax values into halves: two numbers give min and max, more (such as four for
        /// a V2) give "x,y" strings.
        /// </summary>
        static void Halves(List<object> vals, out object min, out object max)
        {
            if (vals.Count == 2) { min = vals[0]; max = vals[1]; return; }
            int n = vals.Count / 2;
            min = string.Join(",", vals.GetRange(0, n).ConvertAll(Convert.ToString));
            max = string.Join(",", vals.GetRange(n, vals.Count - n).ConvertAll(Convert.ToString));
        }

        void Set(ERAtt key, List<object> vals)
        {
            object v = vals.Count > 0 ? vals[0] : null;
            switch (key)
            {
                case ERAtt.ShowIf: AddConditions(ref ShowIfs, vals); return;
                case ERAtt.ReadOnly:
                    if (v is string) AddConditions(ref ReadOnlyIfs, vals);
                    else if (First(key)) ReadOnly = Flag(vals);
                    return;
                case ERAtt.Save:
                    // A named condition ("SaveEmail", true) leaves Save on; only a plain bool sets it.
                    if (!(v is string) && First(key)) Save = Flag(vals);
                    return;
                case ERAtt.DontSave: if (First(ERAtt.Save)) Save = !Flag(vals); return;
            }
            if (!First(key)) return;
            switch (key)
            {
                case ERAtt.Name: Name = Convert.ToString(v); break;
                case ERAtt.NameChinese: NameChinese = Convert.ToString(v); break;
                case ERAtt.NameAssigned: NameAssigned = Flag(vals); break;
                case ERAtt.Description: Description = Convert.ToString(v); break;
                case ERAtt.DescriptionUS: DescriptionUS = Convert.ToString(v); break;
                case ERAtt.DescriptionChinese: DescriptionChinese = Convert.ToString(v); break;
                case ERAtt.Unit: Unit = Convert.ToString(v); break;
                case ERAtt.UnitUS: UnitUS = Convert.ToString(v); break;
                case ERAtt.Format: Format = Convert.ToString(v); break;
                case ERAtt.FormatUS: FormatUS = Convert.ToString(v); break;
                case ERAtt.Slider: Slider = Flag(vals); break;
                case ERAtt.Min: Min = v; break;
                case ERAtt.Max: Max = v; break;
                case ERAtt.MinMax: Halves(vals, out Min, out Max); set.Add(ERAtt.Min); set.Add(ERAtt.Max); break;
                case ERAtt.MinUS: MinUS = v; break;
                case ERAtt.MaxUS: MaxUS = v; break;
                case ERAtt.MinMaxUS: Halves(vals, out MinUS, out MaxUS); set.Add(ERAtt.MinUS); set.Add(ERAtt.MaxUS); break;
                case ERAtt.MaxDisplayN: MaxDisplayN = v.ToInt(); break;
                case ERAtt.Val: Val = v; break;
                case ERAtt.ValUS: ValUS = v; break;
                case ERAtt.PreviousName: PreviousName = Convert.ToString(v); break;
                case ERAtt.SliderStyle: SliderStyle = v is ERSliderStyle ? (ERSliderStyle)v : (ERSliderStyle)v.ToInt(); break;
                case ERAtt.EnumType: EnumType = v as Type; break;
                case ERAtt.CanAddItems: CanAddItems = Flag(vals); break;
                case ERAtt.Password: Password = Flag(vals); break;
                case ERAtt.TextArea: TextArea = Flag(vals); break;
                case ERAtt.DropDownListItems: DropDownListItemsMethodName = Convert.ToString(v); break;
                case ERAtt.DropDownSaveRecent: DropDownSaveRecent = Flag(vals); break;
                case ERAtt.IsFilename: IsFilename = Flag(vals); break;
                case ERAtt.CanBeNull: CanBeNull = Flag(vals); break;
                case ERAtt.HideHeaders: HideHeaders = Flag(vals); break;
            }
        }

        /// <summary>
        /// A lone bool is a constant condition; a field name is followed by the value it must
        /// have (true if none); each ERModule is a module condition, optionally followed by a
        /// string of upgrade levels such as "3" or "2-4".
        /// </summary>
        static void AddConditions(ref List<REntryCondition> list, List<object> vals)
        {
            if (list == null) list = new List<REntryCondition>();
            for (int i = 0; i < vals.Count; i++)
            {
                object v = vals[i];
                if (v is bool)
                    list.Add(new REntryCondition { Condition = (bool)v ? 1 : 0 });
                else if (v is ERModule[])
                    foreach (ERModule m in (ERModule[])v) list.Add(new REntryCondition { Module = m });
                else if (v is ERModule)
                {
                    var c = new REntryCondition { Module = (ERModule)v };
                    if (i + 1 < vals.Count && vals[i + 1] is string) c.UpgradeLevels = (string)vals[++i];
                    list.Add(c);
                }
                else if (v is string)
                {
                    object val = i + 1 < vals.Count ? vals[++i] : true;
                    list.Add(new REntryCondition { FieldName = (string)v, FieldVal = val, FieldValue = Convert.ToString(val) });
                }
            }
        }
    }

    /// <summary>
    /// Class attribute of the Rockery input modules, keyed by ERM.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RMAtt : Attribute
    {
        public readonly object[] Args;
        public RMAtt(params object[] args) { Args = args; }
    }

    public enum ERM { }

    public static partial class LorriMexExtensions
    {
        static readonly Dictionary<MemberInfo, RAtt> atts = new Dictionary<MemberInfo, RAtt>();

        /// <summary>
        /// The RAtt on a member or type (inherited ones included), merged into one when there are
        /// several, or null. The result is cached, so every caller shares one instance.
        /// </summary>
        public static RAtt Att(this MemberInfo m)
        {
            if (m == null) return null;
            lock (atts)
            {
                RAtt a;
                if (atts.TryGetValue(m, out a)) return a;
                var all = (RAtt[])m.GetCustomAttributes(typeof(RAtt), true);
                if (all.Length == 1) a = all[0];
                else if (all.Length > 1)
                {
                    var args = new List<object>();
                    foreach (RAtt b in all) args.AddRange(b.Args);
                    a = new RAtt(args.ToArray());
                }
                return atts[m] = a;
            }
        }
        public static RAtt Att(this FieldInfo f) { return Att((MemberInfo)f); }
        public static RAtt Att(this MethodInfo m) { return Att((MemberInfo)m); }
        public static RAtt Att(this PropertyInfo p) { return Att((MemberInfo)p); }
        public static RAtt Att(this Type t) { return Att((MemberInfo)t); }
    }
}
