/*
 * Tilts this transform toward the pointer: each frame it maps the input action's screen position
 * to about -1..1 around the screen center, zeroes a central dead zone, scales by maxAngle and
 * slerps toward that offset from the rotation saved at Start. Awake resolves the action before
 * OnEnable enables it, so the reference must be assigned; the screen center is measured once in
 * Start.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Animation
{
    public class CameraMouseLook : MonoBehaviour
    {
        [Header("Настройки поворота")]
        [SerializeField] float smoothSpeed = 5f;          // Плавность поворота
        [SerializeField] float maxAngle = 15f;            // Максимальный угол поворота (градусы)
        /// <summary>
        /// Below this magnitude the input becomes 0; beyond it the range is rescaled so the screen
        /// edge still gives 1.
        /// </summary>
        [SerializeField] float edgeThreshold = 0.15f;     // Зона нечувствительности к центру экрана (0.0 - 1.0)
    
        [Header("Оси поворота")]
        [SerializeField] bool rotateX = true;             // Вокруг оси X (вверх-вниз)
        [SerializeField] bool rotateY = true;             // Вокруг оси Y (влево-вправо)
        
        [SerializeField] protected InputActionReference reference;
        protected InputAction mousePositionAction;

        private Quaternion initialRotation;
        private Vector3 screenCenter;

        private void Awake()
        {
            mousePositionAction = reference.action;
        }

        void Start()
        {
            initialRotation = transform.localRotation;
            screenCenter = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }

        void OnEnable()
        {
            mousePositionAction.Enable();
        }

        void OnDisable()
        {
            mousePositionAction.Disable();
        }

        void Update()
        {
            RotateCameraTowardsCursor();
        }

        /// <summary>
        /// The Slerp factor, smoothSpeed times frame time, closes a fixed share of the remaining
        /// gap each frame (about 8% at 5 and 60 fps), so the motion eases out instead of moving at
        /// constant speed.
        /// </summary>
        void RotateCameraTowardsCursor()
        {
            // Получаем текущую позицию курсора
            Vector3 mousePosition = mousePositionAction.ReadValue<Vector2>();
        
            // Нормализуем позицию курсора (-1..1 по каждой оси)
            float normalizedX = (mousePosition.x - screenCenter.x) / screenCenter.x;
            // Example on 1920x1080: cursor x 1440 gives (1440-960)/960 = 0.5; a pointer outside
            // the window gives values past ±1, which are not clamped.
            float normalizedY = (mousePosition.y - screenCenter.y) / screenCenter.y;
        
            // Применяем пороговую обработку для создания зоны нечувствительности
            normalizedX = ApplyThreshold(normalizedX, edgeThreshold);
            normalizedY = ApplyThreshold(normalizedY, edgeThreshold);
        
            // Рассчитываем углы поворота
            float rotationY = rotateY ? normalizedX * maxAngle : 0f;
            float rotationX = rotateX ? -normalizedY * maxAngle : 0f; // Минус для интуитивного управления
        
            // Создаем целевую ротацию
            Quaternion targetRotation = initialRotation * Quaternion.Euler(rotationX, rotationY, 0f);
        
            // Плавный поворот камеры
            transform.localRotation = Quaternion.Slerp(
                transform.localRotation,
                targetRotation,
                smoothSpeed * Time.deltaTime
            );
        }

        float ApplyThreshold(float value, float threshold)
        {
            if (Mathf.Abs(value) < threshold)
                return 0f;
        
            // Создаем плавный переход после порога
            float sign = Mathf.Sign(value);
            // With threshold 0.15, input 0.5 gives 0.35/0.85 ≈ 0.41 and input 1 gives 1, so the
            // output starts from 0 at the threshold without a jump.
            float thresholdedValue = (Mathf.Abs(value) - threshold) / (1f - threshold);
            return sign * thresholdedValue;
        }

        // Метод для сброса ротации
        public void ResetCamera()
        {
            transform.localRotation = initialRotation;
        }
    }
}
