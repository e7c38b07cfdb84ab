// Stands in for the Facebook SDK for Unity (FBResult): see README.md.
/// <summary>The answer to one SDK call, handed to a FacebookDelegate: its text, or an error.</summary>
public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }

    public string Error { get; private set; }
}
