/*
 * Finds every AbstractAnimation under this object, inactive ones included, and groups them by
 * Name. Callers can then play, stop or complete all animations sharing a name in one call.
 * CollectAnimations runs in Awake, and the All methods walk the flat list in discovery order. An
 * unknown name makes Play, Stop and Complete do nothing and makes GetAnimations return null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Features.Animation
{
    public class BaseAnimator : MonoBehaviour
    {
        /// <summary>
        /// Maps a name to every animation carrying it; CollectAnimations never clears it, so a
        /// second call appends the same animations again to the existing lists.
        /// </summary>
        private Dictionary<string, List<AbstractAnimation>> _animationsByName = new Dictionary<string, List<AbstractAnimation>>();
        /// <summary>
        /// Null until CollectAnimations has run; the All methods and IsAnyPlaying iterate it
        /// directly.
        /// </summary>
        private List<AbstractAnimation> _allAnimations;

        protected virtual void Awake()
        {
            CollectAnimations();
        }

        public void CollectAnimations()
        {
            // The true argument includes inactive children, so disabled animations are grouped and
            // can still be played by name.
            _allAnimations = new List<AbstractAnimation>(GetComponentsInChildren<AbstractAnimation>(true));
            
            foreach (var animation in _allAnimations)
            {
                // Only the first animation of each name is initialised here; the others initialise
                // on their first Play or Stop.
                if (!_animationsByName.ContainsKey(animation.Name))
                {
                    
                    if (!animation.Loaded)
                    {
                        animation.Init();
                    }
                    
                    _animationsByName.Add(animation.Name, new List<AbstractAnimation>());
                    
                }
                
                // Every animation, first of its name or not, joins its group, so a call by name
                // reaches all of them.
                _animationsByName[animation.Name].Add(animation);
            }
        }

        public void Play(string animationName)
        {
            if (_animationsByName.TryGetValue(animationName, out var animations))
            {
                // An animation ignores Play while it is already playing, so calling this twice
                // does not restart the group.
                animations.ForEach(a => a.Play());
            }
        }

        public void PlayAll()
        {
            foreach (var animation in _allAnimations)
            {
                animation.Play();
            }
        }

        public void Stop(string animationName)
        {
            if (_animationsByName.TryGetValue(animationName, out var animations))
            {
                animations.ForEach(a => a.Stop());
            }
        }

        public void StopAll()
        {
            foreach (var animation in _allAnimations)
            {
                animation.Stop();
            }
        }

        public void Complete(string animationName)
        {
            if (_animationsByName.TryGetValue(animationName, out var animations))
            {
                animations.ForEach(a => a.Complete());
            }
        }

        public void CompleteAll()
        {
            foreach (var animation in _allAnimations)
            {
                animation.Complete();
            }
        }

        /// <summary>
        /// Returns at the first playing animation; one still waiting out its start delay already
        /// counts as playing.
        /// </summary>
        public bool IsAnyPlaying()
        {
            foreach (var animation in _allAnimations)
            {
                if (animation.IsPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        public List<AbstractAnimation> GetAnimations(string animationName)
        {
            _animationsByName.TryGetValue(animationName, out var animations);
            
            // Null for an unknown name; otherwise the live group list, so changes made to it
            // affect later calls by name.
            return animations;
        }

        public IReadOnlyList<AbstractAnimation> GetAllAnimations()
        {
            // Wraps the current list only, so a later CollectAnimations, which replaces the list,
            // is not reflected in a wrapper obtained earlier.
            return _allAnimations.AsReadOnly();
        }
    }
}
