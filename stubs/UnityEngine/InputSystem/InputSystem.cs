// Stand-in for Unity's Input System (UnityEngine.InputSystem): PlayerInput sends an action to its object
// as an On<Action> message carrying an InputValue, as its Send Messages behaviour does; Keyboard.current
// holds the key state that the host feeds.
namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        public void Send(string action, object value = null) => gameObject.SendMessage("On" + action, new InputValue(value));
    }

    public class InputValue
    {
        private readonly object value;

        internal InputValue(object value)
        {
            this.value = value;
        }

        public T Get<T>() => (T)value;
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public KeyControl escapeKey { get; } = new KeyControl();
    }

    public class KeyControl
    {
        public bool isPressed;
    }
}
