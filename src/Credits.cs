/*
 * Scrolls a localized credits roll upward inside the area of the attached BoxCollider, whose
 * height sets both the visible span and the scroll speed. Awake reads the collider and builds a
 * flat list of entries from localization keys. OnEnable starts a coroutine that turns each entry
 * into a pooled text object, or into the game logo, placed just below the previous one. Update
 * moves every active object up each frame, goes seven times faster while the mouse holds the
 * collider, and recycles the oldest object once it has passed the top. A little over a second
 * after the queue empties, a new roll begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Credits : MonoBehaviour
{
    public tk2dFontData Font;
    public Color CopyrightColor;
    public Color RoleColor;
    public Color TeamColor;
    public GameObject GameLogo;

    /// <summary>
    /// Fraction of the collider height scrolled per second; at 0.1 with a height of 600, objects
    /// rise 60 units per second.
    /// </summary>
    public float Speed = 0.1f;
    public Color NameColor = Color.white;

    /// <summary>
    /// Entries in display order, filled once in Awake; the coroutine walks it by index.
    /// </summary>
    private List<CreditEntry> _generic = new List<CreditEntry>();

    private float _height;
    private BoxCollider _collider;
    /// <summary>
    /// Accumulates only while no credit objects are on screen, and is reset when a new roll starts.
    /// </summary>
    private float _timeSinceNoCredits;

    /// <summary>
    /// Inactive objects kept for reuse; GetNewCreditGameObject takes from the end of this list.
    /// </summary>
    private List<CreditGameObject> _creditGameObjectPool = new List<CreditGameObject>();
    /// <summary>
    /// On-screen objects in creation order; since each new one is placed below the last, the head
    /// is the highest and the first to leave.
    /// </summary>
    private Queue<CreditGameObject> _activeGameObjects = new Queue<CreditGameObject>();

    void Awake()
    {
        _collider = GetComponent<BoxCollider>();
        // Local height of the scroll area; objects enter just below y 0 and are removed once they
        // are fully above this value.
        _height = _collider.size.y;
        FillCreditsInfo();
    }

    void OnEnable()
    {
        _timeSinceNoCredits = 0f;
        // The logo stays hidden until the roll reaches the game title entry.
        GameLogo.SetActive(false);
        StartCoroutine(ShowCredits());
    }

    void OnDisable()
    {
        // Disabling the behaviour alone does not end a running roll, so every roll is stopped here.
        StopAllCoroutines();
        // Returns every on-screen object to the pool so that a later enable starts from an empty
        // screen.
        while (_activeGameObjects.Count > 0)
        {
            RecycleOldestCreditGameObject();
        }
    }

    void Update()
    {
        bool mouseDown = false;
       if (Input.GetMouseButton(0))
        {
            // Holding the left mouse button speeds up the roll only when the ray's first hit is
            // this object's collider.
            Ray ray = ViewManager.Instance.Camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            var didhit = Physics.Raycast(ray, out hit);
            if (didhit && hit.collider == _collider)
            {
                mouseDown = true;
            }
        }
        // Once the whole roll has scrolled away, waits a little over one second and then starts
        // another.
        if (_activeGameObjects.Count == 0)
        {
            _timeSinceNoCredits += Time.deltaTime;
        }
        if (_timeSinceNoCredits > 1f)
        {
            StartCoroutine(ShowCredits());
            _timeSinceNoCredits = 0f;
        }

        // Movement is scaled by frame time; the factor of 7 below applies while the button is
        // held.
        float deltaY = Time.deltaTime * Speed * _height;

        if (mouseDown)
            deltaY *= 7;

        //We are moving every sprite upwards since we cannot have a parent transform since we pool them all and want to recycle
        foreach (var obj in _activeGameObjects)
        {
            obj.Transform.localPosition = new Vector3(obj.Transform.localPosition.x, obj.Transform.localPosition.y + deltaY, obj.Transform.localPosition.z);
        }
        // Only the head of the queue is checked, so at most one object is recycled per frame.
        CreditGameObject oldestCredit = _activeGameObjects.Count > 0 ? _activeGameObjects.Peek() : null;
        if (oldestCredit != null)
        {
            //We are removing the oldest member when it is completely out of sight
            if (oldestCredit.Transform.localPosition.y > (oldestCredit.GetHalfHeight() + _height))
            {
                RecycleOldestCreditGameObject();
            }
        }
    }

    /// <summary>
    /// Creates one object per entry and waits until it has fully risen above the bottom edge before
    /// creating the next, so the spacing comes from placement rather than from timing. Size, color
    /// and waving carry over from the previous entry for types the switch does not list, such as
    /// Bar.
    /// </summary>
    IEnumerator ShowCredits()
    {
        float fontSize = 1f;
        Color textColor = Color.red;
        bool wavy = false;
        CreditGameObject lastCreditGameObject = null;
        for (int i = 0; i < _generic.Count; i++)
        {
            var entry = _generic[i];
            wavy = false;
            switch (entry.Type)
            {
                case CreditEntryType.PartTitle:
                    fontSize = 0.8f;
                    textColor = TeamColor;
                    wavy = true;
                    break;
                case CreditEntryType.Header:
                    fontSize = 0.6f;
                    textColor = CopyrightColor;
                    break;
                case CreditEntryType.RoleTitle:
                    fontSize = 0.6f;
                    textColor = RoleColor;
                    wavy = true;
                    break;
                case CreditEntryType.RoleName:
                    fontSize = 0.5f;
                    textColor = NameColor;
                    break;
            }

            //Recycle old game objects
            CreditGameObject co = GetNewCreditGameObject();
            // The title entry shows the shared GameLogo, reparented under the pooled object;
            // setting InternalGameObject makes height queries measure the logo's renderers instead
            // of the empty text.
            if (entry.Type == CreditEntryType.GameTitle)
            {
                co.TextMesh.text = string.Empty;
                co.Sprite = null;
                
                co.InternalGameObject = GameLogo;
                co.InternalGameObject.transform.parent = co.Transform;
                GameLogo.SetActive(true);
                GameLogo.transform.localPosition = Vector3.zero;
                GameLogo.transform.localScale = Vector3.one;
                co.Transform.localScale = Vector3.one;
            }
            else
            {                
                co.TextMesh.text = entry.Text;
                co.TextMesh.maxChars = entry.Text.Length;
                co.TextMesh.color = textColor;
                co.TextMesh.AddWaving = wavy;
                co.Sprite = null;
                co.InternalGameObject = null;
                // Font size is applied as transform scale, for example 0.5 for names.
                co.Transform.localScale = new Vector3(fontSize, fontSize, 1);
            }
            co.TextMesh.Commit();


            // The first object starts with its top edge at the bottom of the area.
            co.Transform.localPosition = new Vector3(0, -co.GetHalfHeight(), -10f); //Put the new one right outside of the screen
            if (lastCreditGameObject != null)
            {
                //Then we have to move the old one, and move the new one to a good location
                co.Transform.localPosition = lastCreditGameObject.Transform.localPosition - new Vector3(0f, lastCreditGameObject.GetHalfHeight() + co.GetHalfHeight(), 0f);
                
                // Centers sit one half-height apart each, so the edges touch: a previous object at
                // y -20 with half-height 10 and a new half-height of 15 gives -45. An extra
                // 50-unit gap follows every entry except one right after a role title, keeping
                // titles next to their names, so the result here is -95.
                if (_generic[i - 1].Type != CreditEntryType.RoleTitle)
                {
                    co.Transform.localPosition -= new Vector3(0f, 50f, 0f);
                }
            }
            _activeGameObjects.Enqueue(co);
            lastCreditGameObject = co;
            // Waits until the bottom edge of this object reaches y 0, which Update's upward
            // movement brings about.
            while (co.Transform.localPosition.y < co.GetHalfHeight())
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Builds the list as a title and a header, then, for each id in the ';'-separated
    /// Credits_Parts value, a part title, its roles and a closing bar. For example, part Dev with
    /// roles 'Lead;-;NoTitle1' reads Credits_Dev_Title, then Credits_Dev_Lead and
    /// Credits_Dev_Lead_Names, then a bar for '-', then Credits_Dev_NoTitle1_Names with no role
    /// title.
    /// </summary>
    private void FillCreditsInfo()
    {
        var localisation = SellariaLocalization.Instance;
        _generic.Add(new CreditEntry() { Type = CreditEntryType.GameTitle, Text = localisation.GetValue("GameTitle") });
        _generic.Add(new CreditEntry() { Type = CreditEntryType.Header, Text = localisation.GetValue("Credits_Header") });

        var parts = localisation.GetValue("Credits_Parts").Split(';');

        for (int i = 0; i < parts.Length; i++)
        {
            //Part Title
            string partid = "Credits_" + parts[i] + "_";
            _generic.Add(new CreditEntry() { Type = CreditEntryType.PartTitle, Text = localisation.GetValue(partid + "Title") });

            //Roles & Names
            var directorsAndCredits = localisation.GetValue(partid + "Roles").Split(';');
            for (int j = 0; j < directorsAndCredits.Length; j++)
            {
                string roleid = partid + directorsAndCredits[j];
                if (directorsAndCredits[j] == "-")
                {
                    _generic.Add(new CreditEntry() { Type = CreditEntryType.Bar, Text = "--------" });
                }
                else
                {
                    if (!directorsAndCredits[j].StartsWith("NoTitle"))
                    {
                        var role = localisation.GetValue(roleid);                        
                        //We need a space at the end or the localisation files get truncated at that space
                        if (!role.Contains(" "))
                            role += " ";
                        _generic.Add(new CreditEntry() { Type = CreditEntryType.RoleTitle, Text = role });
                    }
                    _generic.Add(new CreditEntry() { Type = CreditEntryType.RoleName, Text = localisation.GetValue(roleid + "_Names") });
                }
            }
            _generic.Add(new CreditEntry() { Type = CreditEntryType.Bar, Text = "--------" });            
        }
    }

    /// <summary>
    /// Removes the head of the queue, deactivates it and pools it; the queue must not be empty,
    /// because Dequeue throws on an empty queue.
    /// </summary>
    public void RecycleOldestCreditGameObject()
    {
        var obj = _activeGameObjects.Dequeue();
        obj.GameObject.SetActive(false);
        if (obj.InternalGameObject != null)
            obj.InternalGameObject.SetActive(false); //The base game object is not enough
        _creditGameObjectPool.Add(obj);
    }
    
    /// <summary>
    /// Reuses the most recently pooled object, or else builds a new text object that is parented to
    /// this transform and set to the same layer as this object.
    /// </summary>
    private CreditGameObject GetNewCreditGameObject()
    {
        CreditGameObject obj = null;
        if (_creditGameObjectPool.Count > 0)
        {
            var last = _creditGameObjectPool.Count - 1;
            obj = _creditGameObjectPool[last];
            obj.GameObject.SetActive(true);
            _creditGameObjectPool.RemoveAt(last);
        }
        else
        {
            obj = new CreditGameObject();
            obj.GameObject = new GameObject("Credits Text");
            obj.TextMesh = obj.GameObject.AddComponent<tk2dTextMesh>();
            obj.Resizer = obj.GameObject.AddComponent<AutoTextResizer>();
            obj.Resizer.Width = 800f;
            obj.Resizer.Height = 2147483629f; //Deliberately left the code at this value so nobody thinks these are the "real" width / height
            obj.TextMesh.font = Font;
            obj.TextMesh.anchor = TextAnchor.MiddleCenter;
            obj.Transform = obj.GameObject.transform;
            obj.Transform.parent = transform;
            obj.Renderer = obj.GameObject.renderer;
            obj.GameObject.layer = gameObject.layer;
        }
        return obj;
    }

    private enum CreditEntryType
    {
        GameTitle,
        Header,
        PartTitle,
        RoleTitle,
        RoleName,
        Bar
    }
    private class CreditEntry
    {
        public CreditEntryType Type { get; set; }
        public string Text { get; set; }
    }
    /// <summary>
    /// Holds the components of one pooled credit line so they are fetched only once, at creation.
    /// </summary>
    private class CreditGameObject
    {
        public Transform Transform { get; set; }
        public GameObject GameObject { get; set; }
        public tk2dTextMesh TextMesh { get; set; }
        public UnityEngine.Renderer Renderer { get; set; }
        public tk2dBaseSprite Sprite { get; set; }
        public GameObject InternalGameObject { get; set; }
        public AutoTextResizer Resizer { get; set; }

        public float GetHeight()
        {
            if (InternalGameObject != null)
                return BoundsHelper.GetRendererBoundsInChildren(Transform, InternalGameObject.transform).size.y;
            if (Sprite != null)
                return Sprite.GetBounds().size.y;
            return Renderer.bounds.size.y;
        }

        /// <summary>
        /// Measures from the logo's child renderers when a logo is attached, otherwise from the
        /// sprite, otherwise from the object's own renderer; Update and ShowCredits use it for
        /// spacing and for visibility checks.
        /// </summary>
        public float GetHalfHeight()
        {
            if (InternalGameObject != null)
                return BoundsHelper.GetRendererBoundsInChildren(Transform, InternalGameObject.transform).extents.y;
            if (Sprite != null)
                return Sprite.GetBounds().extents.y;
            return Renderer.bounds.extents.y;
        }
    }
}
