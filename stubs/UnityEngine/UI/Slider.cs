// Stand-in for the Unity engine: a UI slider; its value stays in [minValue, maxValue] and changes raise onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[SerializeField]
		float m_MinValue = 0f;
		[SerializeField]
		float m_MaxValue = 1f;
		[SerializeField]
		bool m_WholeNumbers = false;
		[SerializeField]
		float m_Value;
		[SerializeField]
		UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

		public UnityEvent<float> onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				if (m_MinValue != value)
				{
					m_MinValue = value;
					Set(m_Value, true);
				}
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				if (m_MaxValue != value)
				{
					m_MaxValue = value;
					Set(m_Value, true);
				}
			}
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set
			{
				if (m_WholeNumbers != value)
				{
					m_WholeNumbers = value;
					Set(m_Value, true);
				}
			}
		}

		public virtual float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value, true); }
		}

		float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			return m_WholeNumbers ? Mathf.Round(newValue) : newValue;
		}

		void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
			{
				return;
			}
			// Moves no fill or handle here, whereas Unity's Slider also updates its visuals at
			// this step.
			m_Value = newValue;
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(newValue);
			}
		}
	}
}
