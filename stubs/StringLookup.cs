// Stand-in for StringLookup, the class that hides the layout dialog's strings behind numbers.
// It decodes nothing: each call returns the number's own text.
public static class StringLookup
{
    public static string cs(int id)
    {
        return id.ToString();
    }
}
