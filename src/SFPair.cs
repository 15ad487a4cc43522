/// <summary>
/// Mutable holder for two values of any types, set by the constructor.
/// </summary>
public class SFPair<A, B>
{
	public A First;
	public B Second;

	public SFPair(A first, B second)
	{
		First = first;
		Second = second;
	}
}
