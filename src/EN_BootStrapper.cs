using GalriRo.Core;

/// <summary>
/// The game's bootstrapper: also starts the InputManager, which quits on the back key.
/// </summary>
public class EN_BootStrapper : BootStrapper
{
	protected override void OnBootStrap()
	{
		InputManager manager = InputManager.Instance;
	}
}
