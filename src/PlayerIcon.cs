/*
 * Shows the active player's avatar on a map icon, either as a region of a shared avatar atlas
 * texture or, when no avatar entry is found, as a character photo sprite. Awake captures the
 * picture mesh and its original UVs once. Each refresh remaps those original UVs into the entry's
 * atlas rectangle, so repeated refreshes never compound. The icon refreshes when enabled and
 * whenever the picture-download event fires, and it unsubscribes on disable.
 */
using UnityEngine;

public class PlayerIcon : MonoBehaviour
{
    /// <summary>
    /// Looks the transform up on first access and reuses the cached reference after that.
    /// </summary>
    public Transform CachedTransform { get { if (_cachedTransform == null) _cachedTransform = transform; return _cachedTransform; } }
    public MapParallax CachedMapParallax { get { if (_cachedMapParallax == null) _cachedMapParallax = GetComponent<MapParallax>(); return _cachedMapParallax; } }

    public GameObject Picture;
    public tk2dBaseSprite Sprite;

    private MapParallax _cachedMapParallax;
    private Transform _cachedTransform;
    private Mesh _profilePictureMesh;
    private Vector2[] _originUV;

    private void Awake()
    {
        // Reading .mesh gives this renderer its own mesh instance, so UV changes affect only this
        // picture; the untouched UVs are kept as the base for every remap.
        _profilePictureMesh = Picture.GetComponent<MeshFilter>().mesh;
        _originUV = _profilePictureMesh.uv;
    }

    private void OnEnable()
    {
        UpdatePicture(false);
        ServerCommandManager.Instance.OnPictureDownloaded += UpdatePicture;
    }

    private void OnDisable()
    {
        ServerCommandManager.Instance.OnPictureDownloaded -= UpdatePicture;
    }

    /// <summary>
    /// The bool argument is unused, which lets the method be subscribed directly to the download
    /// event.
    /// </summary>
    public void UpdatePicture(bool dummy)
    {
        AvatarImageManager.PlayerEntry avatarEntry = null;
        // An entry is looked up only for an active player with a non-empty avatar URL; otherwise
        // the sprite branch runs.
        if (MirrorsCache.Instance.ActivePlayer != null && !string.IsNullOrEmpty(MirrorsCache.Instance.ActivePlayer.AvatarImageUrl))
            avatarEntry = AvatarImageManager.Instance.GetPlayerEntry(MirrorsCache.Instance.ActivePlayer.Id);
        
        if (avatarEntry != null)
        {
            Picture.SetActive(true);
            Sprite.gameObject.SetActive(false);
            if (avatarEntry != null)
            {
                Picture.renderer.material.mainTexture = AvatarImageManager.Instance.Atlas;

                Vector2[] newUV = new Vector2[_originUV.Length];
                for (int i = 0; i < _originUV.Length; i++)
                {
                    // Scales and offsets each UV into the atlas rect: an original (1, 0) with rect
                    // x 0.5, y 0.25, width 0.25, height 0.25 becomes (0.75, 0.25).
                    newUV[i] = new Vector2(_originUV[i].x * avatarEntry.AltasUVs.width + avatarEntry.AltasUVs.x, _originUV[i].y * avatarEntry.AltasUVs.height + avatarEntry.AltasUVs.y);
                }
                _profilePictureMesh.uv = newUV;
            }
        }
        else
        {
            Picture.SetActive(false);
            Sprite.gameObject.SetActive(true);
            Sprite.SetSprite(GetSpriteName());
        }
    }

    private string GetSpriteName()
    {
        // An empty selected character falls back to a fixed default name, which is appended to
        // "ProgressionPhoto_" to form the sprite name.
        string character = string.IsNullOrEmpty(GameFlowManager.Instance.SelectedCharacter) ? "Oh" : GameFlowManager.Instance.SelectedCharacter;
        return "ProgressionPhoto_" + character;
    }
}
