/*
 * Opens a weapon-given dialog for the given weapon id and completes once the dialog's accept event
 * fires. The flag is reset before the handler is attached.
 */
namespace Zenmetor.ContractKiller3
{

public class TutorialStep_ShowGivenWeapon: TutorialStep
{
	readonly string _weaponId;

	bool _acceptPressed;


	public TutorialStep_ShowGivenWeapon (string weaponId)
	{
		_weaponId = weaponId;
	}


	protected override void OnStart ()
	{
		var d = WeaponGivenDialog.Create (_weaponId);

		_acceptPressed = false;
		d.OnAccept += AcceptPressed;
	}


	protected override void OnFinish (){ }


	protected override void OnCleanup (){ }


	protected override bool IsComplete (){ return _acceptPressed; }


	void AcceptPressed (){ _acceptPressed = true; }
}
}
