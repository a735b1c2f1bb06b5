/*
 * Provides a default, empty sound manager configuration for the configuration system.
 */
namespace GalriRo.Core
{
    using UnityEngine;

    public class SoundManagerConfigHelper : IConfigurable
    {
        private static Configurable GetConfigurationData()
        {
            SoundGroupConfigurable config = new SoundGroupConfigurable();
            return config;
        }
    }
}
