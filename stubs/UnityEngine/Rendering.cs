/*
 * Stand-in for Unity's rendering data: Sprite, SpriteRenderer, LineRenderer, GUIText, and the UI
 * Text and Slider with their UnityEvent. Nothing is drawn: the text screen (TextScreen) reads
 * these fields to show what is on screen.
 */
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>A blank picture: only its name tells it apart.</summary>
    public class Sprite : Object {
        public Sprite(string name) {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
        public int sortingOrder;
        public bool enabled = true;
    }

    public class LineRenderer : Component {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) {
            positions[index] = position;
        }
    }

    /// <summary>Screen text; its transform position is in viewport units.</summary>
    public class GUIText : Behaviour {
        public string text = string.Empty;
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace UnityEngine.Events {
    public abstract class UnityEventBase {
        internal abstract UnityEventBase Copy(Dictionary<Object, Object> map);
    }

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listeners added to a prefab behave like Unity's persistent calls: a copy made by
    /// Instantiate calls the copied target.
    /// </summary>
    public class UnityEvent<T0> : UnityEventBase {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) {
            calls.Add(call);
        }

        public void Invoke(T0 arg0) {
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }

        internal override UnityEventBase Copy(Dictionary<Object, Object> map) {
            var copy = (UnityEvent<T0>)System.Activator.CreateInstance(GetType());
            foreach (UnityAction<T0> call in calls) {
                Object mapped;
                var target = call.Target as Object;
                if (!ReferenceEquals(target, null) && map.TryGetValue(target, out mapped))
                    copy.calls.Add((UnityAction<T0>)System.Delegate.CreateDelegate(typeof(UnityAction<T0>), mapped, call.Method));
                else
                    copy.calls.Add(call);
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = string.Empty;
    }

    public class Slider : Behaviour {
        public class SliderEvent : Events.UnityEvent<float> { }

        [SerializeField] float sliderValue;
        public float minValue = 0;
        public float maxValue = 1;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Clamped to the range; a change calls onValueChanged.</summary>
        public float value {
            get { return sliderValue; }
            set {
                float v = value < minValue ? minValue : (value > maxValue ? maxValue : value);
                if (v == sliderValue)
                    return;
                sliderValue = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
