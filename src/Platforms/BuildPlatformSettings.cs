/*
 * ScriptableObject asset that records which platform a build targets; PlatformManager loads it at
 * startup.
 */
using UnityEngine;

namespace WelmeLin.Platforms
{
    public class BuildPlatformSettings : ScriptableObject
    {
        public Platform CurrentPlatform;
    }
}
