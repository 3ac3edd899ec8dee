/*
 * Shared helpers for tutorial steps that teach a character ability: spawning and removing a halo
 * behind the character, locating the character's body in UI space, and setting the alpha of every
 * Boov on the board. Update keeps the board refilled, so an override must call it to keep
 * spawning.
 */
using UnityEngine;

public class UsingSpecialAbilityBase : FTUESequenceBase
{
    private GameObject _haloCharacter;
    private Transform _haloCharacterTransform;

    protected void CreateHaloCharacter()
    {
        _haloCharacter = (GameObject)Instantiate(Resources.Load("HaloCharacter", typeof(GameObject)));
        _haloCharacterTransform = _haloCharacter.transform;
        // Placed at the character's parent, offset 10 along z.
        _haloCharacterTransform.position = LevelManager.Instance.CharacterTransformParent.position + new Vector3(0, 0, 10);
    }

    protected void DestroyHaloCharacter()
    {
        if (_haloCharacter)
        {
            Destroy(_haloCharacter);
            _haloCharacter = null;
            _haloCharacterTransform = null;
        }
    }

    protected Vector3 GetBellyPositionInUI()
    {
        // Projects through the character camera to screen space and then back through the UI
        // camera, so the point lines up on screen with the character's idle body.
        Vector3 worldPosition = LevelManager.Instance.CharacterCamera.WorldToScreenPoint(LevelManager.Instance.CurrentCharacter.ButtonIdleBody.transform.position);
        return LevelManager.Instance.UICamera.ScreenToWorldPoint(worldPosition);
    }

    protected void SetBoovAlpha(float alpha)
    {
        foreach (LevelObject obj in LevelManager.Instance.Objects)
        {
            Boov boov = obj as Boov;
            if (boov != null)
            {
                boov.SetAlpha(alpha);
            }
        }
    }
	
    protected virtual void Update()
    {
        if (LevelManager.Instance.MustSpawnMoreBoovs())
        {
            LevelManager.Instance.SpawnBoov(false);
        }
    }
}
