// The program hides its own strings behind StringTable.Get(id). They are not decoded here: Get returns a
// placeholder made of the id, so file names, labels and field names carry "{id}" where the string would be.
namespace NorreRen
{
    public static class StringTable
    {
        public static string Get(int id)
        {
            return "{" + id + "}";
        }
    }
}
