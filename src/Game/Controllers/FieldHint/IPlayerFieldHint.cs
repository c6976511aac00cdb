/*
 * Internal hint contract: Setup receives the field and input controllers, with enable, disable and
 * hide calls.
 */
namespace Game.Controllers.FieldHint
{
	interface IPlayerFieldHint
	{
		void Setup(PlayerFieldController fieldController, InputController inputController);

		void HideHint();

		void Enable();

		void Disable();
	}
}
