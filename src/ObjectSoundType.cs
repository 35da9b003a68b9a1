/// <summary>
/// Object sound categories by weight (heavy, light, medium), plus Custom.
/// </summary>
public enum ObjectSoundType
{
    Heavy, 
    Light, 
    Medium, 
    Custom
}
