/// <summary>
/// Pairs a mutable integer with a boolean flag and has no behavior.
/// </summary>
public class RIntBool {
    public int I;
    public bool Flag;

	public RIntBool() {
    }
}
