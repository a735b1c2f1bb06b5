/*
 * Provides a default user options configuration object for the configuration system to populate.
 */
namespace GalriRo.Core
{
    using UnityEngine;

    public class UserOptionsConfigHelper : IConfigurable
    {
        public static Configurable GetConfigurationData()
        {
            UserOptions.UserOptionsConfigurable config = new UserOptions.UserOptionsConfigurable();
            return config;
        }
    }
}
