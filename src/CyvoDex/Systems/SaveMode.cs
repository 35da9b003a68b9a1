/*
 * Two save scopes: a light save or saving everything.
 */
namespace CyvoDex.Systems
{
    public enum SaveMode
    {
        LIGHT,
        EVERYTHING
    }
}
