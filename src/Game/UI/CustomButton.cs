/*
 * A Unity Button that plays the shared button-click sound after the base click handling, on every
 * pointer click.
 */
using UnityEngine.EventSystems;

namespace Game.UI
{
    public class CustomButton : UnityEngine.UI.Button, IButtonWithSound
    {
	    public override void OnPointerClick (PointerEventData eventData)
	    {
		    base.OnPointerClick(eventData);
		    PlaySound();
	    }

	    public void PlaySound () {
		    Base.AudioManager.Instance.Notify(Base.AudioManager.SoundEvent.BUTTON_CLICK, false, false);
	    }
    }
}
