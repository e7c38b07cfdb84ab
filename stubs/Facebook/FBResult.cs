// Stands in for the Facebook SDK for Unity (FBResult): see README.md.
/// <summary>The answer to one SDK call, handed to a FacebookDelegate; src reads none of its members.</summary>
public class FBResult
{
}
