// Stand-in for Elrofen.StringObfuscatorHelper, the program's hidden-string table. It decodes
// nothing: gj returns the number's own text.
namespace Elrofen
{
    public static class StringObfuscatorHelper
    {
        public static string gj(int id)
        {
            return id.ToString();
        }
    }
}
