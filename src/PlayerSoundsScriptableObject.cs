/*
 * Holds the footstep clip lists for walking and running, set in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/PlayerSoundsScriptableObject", order = 1)]
public class PlayerSoundsScriptableObject : ScriptableObject
{
    public List<AudioClip> walkingSounds;
    public List<AudioClip> runningSounds;
}
