namespace LorriMex
{
    /// <summary>
    /// A value paired with its index, as made by Select((a, index) => ...).
    /// </summary>
    public class dv<T1, T2>
    {
        public T1 a;
        public T2 index;
        public dv(T1 a, T2 index) { this.a = a; this.index = index; }
    }

    /// <summary>
    /// A name paired with a time, such as a file and its write time in ticks.
    /// </summary>
    public class et<T1, T2>
    {
        public T1 name;
        public T2 time;
        public et(T1 name, T2 time) { this.name = name; this.time = time; }
    }

    /// <summary>
    /// Mouse button numbers as Input.GetMouseButton takes them.
    /// </summary>
    public enum ERMouse
    {
        Left = 0,
        Right = 1,
        Middle = 2
    }

    public enum EStatus { }
}
