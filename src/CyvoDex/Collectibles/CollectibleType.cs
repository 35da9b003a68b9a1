/*
 * Two kinds of collectible: DUROS and FIGURINE.
 */
namespace CyvoDex.Collectibles
{
    public enum CollectibleType { 
        DUROS, 
        FIGURINE
    }
}
