namespace GalriRo.Core
{
	/// <summary>
	/// Marks a class whose configuration data is an entry of the ConfigManager's config.
	/// </summary>
	public interface IConfigurable
	{
	}
	
	/// <summary>
	/// Marks a configurable class meant for developers rather than for the game's settings.
	/// </summary>
	public interface IDeveloperEditorConfigurable
	{
	}
}
