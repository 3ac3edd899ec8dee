/*
 * Pools and plays particle effects by name. Awake indexes the inspector list by Name.
 * GetOrCreateEffect hands out a pooled instance or clones the registered particle system, and
 * PlayInstantEffect positions it, starts it and adds it to the playing list. Update then returns
 * each stopped effect to its pool through RecycleEffect, which fires the end callback once and
 * hides the object; instances are parented to this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FXHelper : MonoBehaviour
{
    [Serializable]
    public class Effect
    {
        public string Name;
        public ParticleSystem Original;
        /// <summary>
        /// The particle system that Awake registers under Name and that new instances are cloned
        /// from.
        /// </summary>
        public ParticleSystem Fx;
        public Transform CachedTransform { get; set; }
        public GameObject CachedGameObject { get; set; }
        /// <summary>
        /// RecycleEffect invokes and then clears this, so it runs once per play.
        /// </summary>
        public Action OnEffectEnded { get; set; }
    }
    public static FXHelper Instance;
    public float BombRadius = 3.5f;
    public float BombMultiply = 1.1f;
    public List<Effect> EffectPrefabs = new List<Effect>();
    
    private Dictionary<string, ParticleSystem> _prefabs = new Dictionary<string, ParticleSystem>();
    private Dictionary<string, List<Effect>> _effectsPool = new Dictionary<string, List<Effect>>();
    private List<Effect> _effectsPlaying = new List<Effect>();
    private Transform _cachedTransform;
    
    public List<Effect> EffectsPlaying { get { return _effectsPlaying; } }
    
    private void Awake()
    {
        Instance = this;
        _cachedTransform = transform;
        // A later entry with the same Name replaces an earlier one.
        for (int i = 0; i < EffectPrefabs.Count; i++) _prefabs[EffectPrefabs[i].Name] = EffectPrefabs[i].Fx;
    }
    
    private void Update()
    {
        // Removing at i and stepping i back keeps the loop from skipping the entry that shifts
        // into slot i. Effects whose object was destroyed are dropped without pooling.
        for (int i = 0; i < _effectsPlaying.Count; i++)
        {
            if (_effectsPlaying[i].Fx == null)
            {
                _effectsPlaying.RemoveAt(i);
                i--;
            }
            else if (_effectsPlaying[i].Fx.isStopped)
            {
                RecycleEffect(_effectsPlaying[i]);
                _effectsPlaying.RemoveAt(i);
                i--;
            }
        }
    }
    
    public Effect GetOrCreateEffect(string keyName, bool forceCreation = false)
    {
        List<Effect> effectsPool;
        // Pools are used last-in, first-out, and forceCreation skips the pool and builds a new
        // instance. A name that Awake never registered makes the dictionary lookup below throw.
        if (!forceCreation && _effectsPool.TryGetValue(keyName, out effectsPool) && effectsPool.Count > 0)
        {
            Effect effect = effectsPool[effectsPool.Count - 1];
            // RecycleEffect deactivated pooled effects, so they are switched back on before reuse.
            effect.CachedGameObject.SetActive(true);
            effectsPool.RemoveAt(effectsPool.Count - 1);
            return effect;
        }
        
        Effect newEffect = new Effect();
        newEffect.Name = keyName;
        newEffect.Original = _prefabs[keyName];
        newEffect.Fx = InstantiateEffect(newEffect.Original);
        newEffect.CachedTransform = newEffect.Fx.transform;
        newEffect.CachedGameObject = newEffect.Fx.gameObject;
        newEffect.CachedTransform.parent = _cachedTransform;
        return newEffect;
    }
    
    public void RecycleEffect(Effect fx)
    {
        List<Effect> effectsPool;
        fx.CachedTransform.rotation = Quaternion.identity;
        if (fx.OnEffectEnded != null)
        {
            fx.OnEffectEnded();
            fx.OnEffectEnded = null;
        }
        if (_effectsPool.TryGetValue(fx.Name, out effectsPool))
        {
            _effectsPool[fx.Name].Add(fx);
        }
        else
        {
            _effectsPool[fx.Name] = new List<Effect>() { fx };
        }
        fx.CachedGameObject.SetActive(false);
    }
    
    public void PlayInstantEffect(string fxName, Vector3 position, Quaternion rotation, Action onEffectEnded = null)
    {
        PlayInstantEffect(GetOrCreateEffect(fxName), position, rotation, onEffectEnded);
    }
    
    /// <summary>
    /// Does not reactivate the object, since effects from GetOrCreateEffect are already active.
    /// Update recycles the effect once the particle system reports it has stopped.
    /// </summary>
    public void PlayInstantEffect(Effect fx, Vector3 position, Quaternion rotation, Action onEffectEnded = null)
    {
        fx.CachedTransform.position = position;
        fx.CachedTransform.rotation = rotation;
        fx.OnEffectEnded = onEffectEnded;
        fx.Fx.Play();
        _effectsPlaying.Add(fx);
    }
    
    private ParticleSystem InstantiateEffect(ParticleSystem fx)
    {
        var instance = Instantiate(fx) as ParticleSystem;
        return instance;

    }
}
