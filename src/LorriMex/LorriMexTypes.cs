/*
 * Holds the LorriMex namespace's shared type declarations and no logic. The delegates give the
 * signatures IRAnneal.Search takes: an objective over a float array and a bool cancel check. The
 * enums supply attribute keys, a shaded colour set that hides the global ERColor, intersection
 * results with alias names, and type codes.
 */
namespace LorriMex
{
    /// <summary>
    /// Matches the cancel parameter of IRAnneal.Search.
    /// </summary>
    public delegate bool BoolDelegate();
    /// <summary>
    /// DRAnneal and DRAnnealL share a signature but are distinct delegate types, so one cannot be
    /// passed where the other is expected without wrapping it.
    /// </summary>
    public delegate float DRAnneal(float[] x);
    public delegate float DRAnnealL(float[] x);
    public delegate void VoidDelegate();

    /// <summary>
    /// Each US variant directly follows its base key, for example Unit 6 and UnitUS 7, or Min 11
    /// and MinUS 14 after Max and MinMax.
    /// </summary>
    public enum ERAtt
    {
        Name = 0,
        NameChinese = 1,
        NameAssigned = 2,
        Description = 3,
        DescriptionUS = 4,
        DescriptionChinese = 5,
        Unit = 6,
        UnitUS = 7,
        Format = 8,
        FormatUS = 9,
        Slider = 10,
        Min = 11,
        Max = 12,
        MinMax = 13,
        MinUS = 14,
        MaxUS = 15,
        MinMaxUS = 16,
        MaxDisplayN = 17,
        Val = 18,
        ValUS = 19,
        PreviousName = 20,
        SliderStyle = 21,
        EnumType = 22,
        ShowIf = 23,
        ReadOnly = 24,
        CanAddItems = 25,
        Password = 26,
        TextArea = 27,
        DropDownListItems = 28,
        DropDownSaveRecent = 29,
        DontSave = 30,
        Save = 31,
        IsFilename = 32,
        CanBeNull = 33,
        HideHeaders = 34
    }

    /// <summary>
    /// This shadows the global ERColor inside LorriMex. Values from 2 to 22 run in Dark, plain and
    /// Light triples per hue, for example 5, 6 and 7 for blue.
    /// </summary>
    public enum ERColor
    {
        Empty = 0,
        Black = 1,
        DarkMagenta = 2,
        magenta = 3,
        LightMagenta = 4,
        DarkBlue = 5,
        blue = 6,
        LightBlue = 7,
        DarkCyan = 8,
        cyan = 9,
        LightCyan = 10,
        DarkGreen = 11,
        green = 12,
        LightGreen = 13,
        DarkYellow = 14,
        yellow = 15,
        LightYellow = 16,
        DarkRed = 17,
        red = 18,
        LightRed = 19,
        DarkGray = 20,
        gray = 21,
        LightGray = 22,
        White = 23
    }

    /// <summary>
    /// Intersect, Overlap, InPlane and Extended reuse the values 1, 2, 2 and 4, so a switch cannot
    /// have case labels for both an alias and its target.
    /// </summary>
    public enum ERIntersect
    {
        Disjoint = 0,
        Intersects = 1,
        SamePlane = 2,
        Degenerate = 3,
        SegmentDoesNotIntersect = 4,
        Intersect = Intersects,
        Overlap = SamePlane,
        InPlane = SamePlane,
        Extended = SegmentDoesNotIntersect
    }

    public enum ERType
    {
        Null = 0,
        Object = 1,
        Byte = 2,
        Char = 3,
        Short = 4,
        UShort = 5,
        Int = 6,
        UInt = 7,
        Long = 8,
        ULong = 9,
        Float = 10,
        Double = 11,
        Vector2 = 12,
        Vector3 = 13
    }

    /// <summary>
    /// Takes parallel min and max arrays, an iteration count, a starting temperature and its
    /// change, the objective and a cancel check.
    /// </summary>
    public interface IRAnneal
    {
        void Search(float[] minVals, float[] maxVals, int iterations, float temperature, float temperatureChange, DRAnneal annealSearchDelegate, BoolDelegate cancel);
    }

    /// <summary>
    /// Null is 16 rather than 0, so default(ObjTypeEnum) is Int.
    /// </summary>
    public enum ObjTypeEnum
    {
        Int = 0,
        Double = 1,
        Str = 2,
        Bool = 3,
        Enum = 4,
        Byte = 5,
        Char = 6,
        Short = 7,
        Long = 8,
        DateTime = 9,
        Array = 10,
        UShort = 11,
        UInt = 12,
        ULong = 13,
        SByte = 14,
        Float = 15,
        Null = 16,
        ObjectArray = 17,
        Vector3 = 18,
        Vector2 = 19,
        V3 = 20,
        V3i = 21,
        V2 = 22,
        V2i = 23,
        ByteArray = 24,
        IntArray = 25,
        StringArray = 26,
        CharArray = 27,
        BoolArray = 28,
        SByteArray = 29,
        FloatArray = 30,
        DoubleArray = 31,
        UIntArray = 32,
        ShortArray = 33,
        UShortArray = 34,
        LongArray = 35,
        ULongArray = 36,
        V2s = 37
    }
}
