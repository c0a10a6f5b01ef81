/*
 * Draws a wavy ring with a LineRenderer: each frame it samples segments angles around a circle and
 * offsets baseRadius by a sum of sine harmonics. Harmonics move either by a shared rotating phase
 * (PingPong) or by pulsing each animated harmonic's amplitude between its min and max (WavePulse).
 * PlayPreset snapshots the current harmonics and loads a preset's harmonics as targets; Update
 * then blends them index by index with smoothstep over transitionDuration, while a coroutine fades
 * colors and width and switches the animation type only at its end. Awake must run first, since it
 * builds the preset lookup and the point cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Features.Animation
{
    [RequireComponent(typeof(LineRenderer))]
    public class CursorWaveAnimator : MonoBehaviour
    {
        [Header("Переход между пресетами")]
        [SerializeField, Range(0.1f, 5f)]
        float transitionDuration = 1f;

        /// <summary>
        /// Preset now playing; PlayPreset ignores a request equal to it, so the value set here is
        /// skipped if it is the first one requested.
        /// </summary>
        [SerializeField] private WavePreset preset;
        
        private List<Harmonic> targetHarmonics = new List<Harmonic>();
        private List<Harmonic> startHarmonics = new List<Harmonic>();
        private float transitionProgress = 1f;
        
        [Header("Основные параметры")]
        [SerializeField, Range(0.5f, 10f)] private float baseRadius = 3f;
        [SerializeField, Range(3f, 200)] private int segments = 100;
        [SerializeField] private bool closeLoop = true;

        [Header("Визуальные настройки")]
        [SerializeField] private Color startColor = Color.cyan;
        [SerializeField] private Color endColor = Color.magenta;
        [SerializeField, Range(0.01f, 1f)] private float lineWidth = 0.1f;
        
        [Header("Пресеты")]
        [SerializeField] private List<Preset> presets;
        
        [Header("Сложная синусоида")]
        [SerializeField] private List<Harmonic> harmonics = new List<Harmonic>();
        [SerializeField, Range(0f, 360)] float phaseSpeed = 90f;
        
        [Header("Анимация волны")]
        [SerializeField] AnimationType animationType;
        [SerializeField, Range(0.1f, 5f)] private float pulseSpeed = 1;
        [SerializeField] private bool useRandomPhases = true;

        [SerializeField] LineRenderer lineRenderer;
        /// <summary>
        /// Presets by Id, filled in Awake; when Ids repeat, the first entry in the list wins.
        /// </summary>
        Dictionary<WavePreset, Preset> allPresets = new Dictionary<WavePreset, Preset>();
        private bool isTransitioning;
        float globalPhase = 0;
        
        private Vector3[] cachedPoints;
        private Coroutine coroutine;


        private void Awake()
        {
            foreach (var newPreset in presets)
            {
                if (!allPresets.ContainsKey(newPreset.Id))
                {
                    allPresets.Add(newPreset.Id, newPreset);
                }
            }
            
            // An empty inspector list gets three default harmonics so the ring starts wavy.
            if (harmonics.Count == 0)
            {
                harmonics.Add(new Harmonic(1.5f, 3f));
                harmonics.Add(new Harmonic(0.8f, 7f, 45f));
                harmonics.Add(new Harmonic(0.4f, 12f, 90f));
            }

            // These offsets are read only in WavePulse with useRandomPhases on, where they keep
            // the pulses out of step.
            foreach (var harmonic in harmonics)
                harmonic.randomPhaseOffset = Random.Range(0f, 360f);

            // Points are in local space, so the ring follows this object's transform.
            lineRenderer.useWorldSpace = false;
            lineRenderer.loop = closeLoop;
            lineRenderer.startWidth = lineRenderer.endWidth = lineWidth;
            lineRenderer.startColor = startColor;
            lineRenderer.endColor = endColor;

            if (lineRenderer.material == null)
                lineRenderer.material = new Material(Shader.Find("Sprites/Default"));

            cachedPoints = new Vector3[segments];
        }

        void Start() => UpdateCircle();

        void Update()
        {
            if (isTransitioning)
            {
                // With transitionDuration 1 at 60 fps, progress rises about 0.017 per frame and
                // reaches 1 after some 60 frames.
                transitionProgress += Time.deltaTime / transitionDuration;

                if (transitionProgress >= 1f)
                {
                    transitionProgress = 1f;
                    isTransitioning = false;

                    // Ending on clones keeps per-frame writes, such as WavePulse's
                    // currentAmplitude, out of the preset's own Harmonic objects, which
                    // targetHarmonics references directly.
                    harmonics = targetHarmonics.Select(h => h.Clone()).ToList();
                }
                else
                {
                    UpdateTransitionHarmonics(transitionProgress);
                }
            }
            
            // Глобальный фазовый сдвиг
            globalPhase = (globalPhase + phaseSpeed * Time.deltaTime) % 360;

            // Рассчитываем динамические амплитуды для анимируемых гармоник
            if (animationType == AnimationType.WavePulse)
            {
                foreach (var h in harmonics)
                {
                    if (!h.animated)
                    {
                        h.currentAmplitude = h.amplitude;
                        continue;
                    }

                    float phaseOffset = useRandomPhases ? h.randomPhaseOffset : 0f;
                    // Maps the sine to 0..1; with a sine of 0 and the defaults min 0.1 and max 2,
                    // the amplitude is 1.05. The per-harmonic offset is in degrees, hence Deg2Rad.
                    float pulse = (Mathf.Sin(Time.time * pulseSpeed * h.pulseSpeedMultiplier + phaseOffset * Mathf.Deg2Rad) + 1f) * 0.5f;
                    h.currentAmplitude = Mathf.Lerp(h.minAmplitude, h.maxAmplitude, pulse);
                }
            }

            UpdateCircle();
        }
        
        void UpdateTransitionHarmonics(float t)
        {
            float smoothT = Mathf.SmoothStep(0f, 1f, t);
            
            // The shorter list is padded with zero harmonics: with 3 start and 5 target harmonics,
            // indices 3 and 4 grow from nothing, and surplus start harmonics fade out the same
            // way.
            int maxCount = Mathf.Max(startHarmonics.Count, targetHarmonics.Count);
            // The live list is rebuilt with new objects on every frame of the blend.
            harmonics.Clear();

            for (int i = 0; i < maxCount; i++)
            {
                Harmonic from = (i < startHarmonics.Count) ? startHarmonics[i] : GetZeroHarmonic();
                Harmonic to = (i < targetHarmonics.Count) ? targetHarmonics[i] : GetZeroHarmonic();
                harmonics.Add(Harmonic.Lerp(from, to, smoothT));
            }
        }
        Harmonic GetZeroHarmonic()
        {
            return new Harmonic(0f, 1f, 0f) { minAmplitude = 0f, maxAmplitude = 0f };
        }

        float EvaluateComplexSine(float angleRad)
        {
            float y = 0f;
            // In PingPong the global phase shifts every harmonic equally, turning the shape around
            // the ring; WavePulse keeps phases fixed and varies amplitudes instead.
            float globalPhaseOffset = (animationType == AnimationType.PingPong) ? globalPhase : 0f;

            foreach (var h in harmonics)
            {
                float amp = animationType == AnimationType.WavePulse 
                    ? h.currentAmplitude 
                    : h.amplitude;

                y += amp * Mathf.Sin(angleRad * h.frequency + (h.phase + globalPhaseOffset) * Mathf.Deg2Rad);
            }
            return y;
        }

        void UpdateCircle()
        {
            // Обновляем кэш только при изменении SEGMENTS
            if (cachedPoints.Length != segments)
            {
                // Reallocated only when segments changes at runtime, which avoids a new array each
                // frame.
                cachedPoints = new Vector3[segments];
            }

            for (int i = 0; i < segments; i++)
            {
                // Even angular steps: with 100 segments, i = 25 gives angle π/2, the top of the
                // ring.
                float angle = (float)i / segments * Mathf.PI * 2;
                float radius = baseRadius + EvaluateComplexSine(angle);
                cachedPoints[i] = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0);
            }
            
            lineRenderer.positionCount = segments;
            lineRenderer.SetPositions(cachedPoints);
            lineRenderer.loop = closeLoop;
        }

        // --- Методы для внешнего управления ---
        public void SetAnimationType(AnimationType type)
        {
            animationType = type;
        }

        /// <summary>
        /// New harmonics keep the class defaults (animated true, min 0.1, max 2), so in WavePulse
        /// the given amplitude is replaced by the pulse range.
        /// </summary>
        public void AddHarmonic(float amplitude, float frequency, float phase = 0)
        {
            harmonics.Add(new Harmonic(amplitude, frequency, phase));
            UpdateCircle();
        }

        public void RemoveHarmonic(int index)
        {
            if (index >= 0 && index < harmonics.Count)
            {
                harmonics.RemoveAt(index);
                UpdateCircle();
            }
        }

        public void ClearHarmonics()
        {
            harmonics.Clear();
            UpdateCircle();
        }

        public void PlayPreset(WavePreset preset)
        {
            // For the same preset or an unknown Id nothing changes, and any running transition
            // continues.
            if (this.preset == preset || !allPresets.ContainsKey(preset))
            {
                return;
            }
            
            this.preset = preset;

            // Cloned so the blend reads stable start values while the live list is rebuilt each
            // frame.
            startHarmonics = harmonics.Select(h => h.Clone()).ToList();

            // SetPreset only appends to the targets, so this clear is what keeps old targets from
            // mixing in.
            targetHarmonics.Clear();

            SetPreset(allPresets[preset]);
        }

        public void SetPreset(Preset preset)
        {
            // Stops an earlier fade so two coroutines never write to the renderer at once.
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            
            coroutine = StartCoroutine(ChangeCol(preset.StartColor, preset.EndColor, preset.Width, preset.AnimationType));

            targetHarmonics.AddRange(preset.Harmonics);
        
            transitionProgress = 0f;
            isTransitioning = true;
        }

        IEnumerator ChangeCol(Color newStartColor, Color newEndColor, float width, AnimationType type)
        {
        
            // Starts from the renderer's current values, so an interrupted fade continues from
            // where it stopped.
            float startWidth = lineRenderer.startWidth;
            Color startC = lineRenderer.startColor, endC = lineRenderer.endColor;
        
            float elapsed = 0;
            while (elapsed < transitionDuration)
            {
                yield return null;
                // Uses unscaled time while the harmonic blend uses scaled time, so with a
                // timeScale other than 1 the two finish at different moments.
                elapsed += Time.unscaledDeltaTime;
                // t can overshoot 1 on the last frame; Color.Lerp and Mathf.Lerp clamp it, so the
                // final values land exactly on the targets.
                float t = elapsed / transitionDuration;
            
                lineRenderer.startColor = Color.Lerp(startC, newStartColor, t);
                lineRenderer.endColor = Color.Lerp(endC, newEndColor, t);
                lineRenderer.startWidth = lineRenderer.endWidth = Mathf.Lerp(startWidth, width, t);
            
                // If the component becomes disabled while the coroutine keeps running, the loop
                // exits early, leaving colors partway but still applying the new type below.
                if(!isActiveAndEnabled) break;
            }

            // The animation type changes only after the fade, so the old type drives the shape
            // during the blend.
            animationType = type;
            coroutine = null;
        }

        [Serializable]
        public class Preset
        {
            public WavePreset Id;
            public List<Harmonic> Harmonics;
            public Color StartColor;
            public Color EndColor;
            
            [Range(0.01f, 1f)]
            public float Width;
            
            public AnimationType AnimationType;
        }

        [Serializable]
        public class Harmonic
        {
            public float amplitude = 1f;
            public float frequency = 5f;
            public float phase = 0f;
            
            public bool animated = true;
            public float pulseSpeedMultiplier = 1;
            public float minAmplitude = 0.1f;
            public float maxAmplitude = 2;
            
            /// <summary>
            /// Written each frame in WavePulse and read instead of amplitude in that mode.
            /// </summary>
            [HideInInspector] public float currentAmplitude;
            [HideInInspector] public float randomPhaseOffset;

            public Harmonic(float amp, float freq, float ph = 0f)
            {
                amplitude = amp;
                frequency = freq;
                phase = ph;
                currentAmplitude = amp;
                randomPhaseOffset = 0f;
            }

            public Harmonic Clone()
            {
                return new Harmonic(amplitude, frequency, phase)
                {
                    animated = animated,
                    pulseSpeedMultiplier = pulseSpeedMultiplier,
                    minAmplitude = minAmplitude,
                    maxAmplitude = maxAmplitude,
                    currentAmplitude = currentAmplitude,
                    randomPhaseOffset = randomPhaseOffset
                };
            }
            
            /// <summary>
            /// Numbers blend linearly, and phase uses LerpAngle the short way round: 350° to 10° at
            /// t 0.5 gives 360°, the same as 0°, not 180°. The animated flag switches at halfway.
            /// </summary>
            public static Harmonic Lerp(Harmonic a, Harmonic b, float t)
            {
                return new Harmonic(
                    Mathf.Lerp(a.amplitude, b.amplitude, t),
                    Mathf.Lerp(a.frequency, b.frequency, t),
                    Mathf.LerpAngle(a.phase, b.phase, t)
                )
                {
                    animated = t < 0.5f ? a.animated : b.animated,
                    pulseSpeedMultiplier = Mathf.Lerp(a.pulseSpeedMultiplier, b.pulseSpeedMultiplier, t),
                    minAmplitude = Mathf.Lerp(a.minAmplitude, b.minAmplitude, t),
                    maxAmplitude = Mathf.Lerp(a.maxAmplitude, b.maxAmplitude, t),
                    currentAmplitude = Mathf.Lerp(a.currentAmplitude, b.currentAmplitude, t),
                    randomPhaseOffset = Mathf.Lerp(a.randomPhaseOffset, b.randomPhaseOffset, t)
                };
            }
        }

        public enum AnimationType
        {
            PingPong,
            WavePulse
        }
    }
}
