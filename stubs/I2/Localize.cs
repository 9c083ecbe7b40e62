// Stand-in for I2 Localization (I2.Loc.Localize): a scene component that puts its term's text into the Text beside it.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	/// <summary>Scene wiring for the modify-localization callback: a component and the name of its public method.</summary>
	[Serializable]
	public class EventCallback
	{
		public MonoBehaviour Target;
		public string MethodName = string.Empty;

		public bool HasCallback()
		{
			return Target != null && !string.IsNullOrEmpty(MethodName);
		}

		public void Execute()
		{
			if (!HasCallback())
				return;
			MethodInfo method = Target.GetType().GetMethod(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method == null)
			{
				Debug.LogWarning("I2: callback " + Target.GetType().Name + "." + MethodName + " not found");
				return;
			}
			method.Invoke(Target, null);
		}
	}

	public class Localize : MonoBehaviour
	{
		/// <summary>
		/// The translation being applied. Set just before the callback runs, so the callback can read and
		/// change it; what it holds afterwards is what the Text shows.
		/// </summary>
		public static string MainTranslation { get; set; }

		public string Term = string.Empty;

		public EventCallback LocalizeCallBack = new EventCallback();

		bool _started;

		void Start()
		{
			_started = true;
			OnLocalize();
		}

		void OnEnable()
		{
			if (_started)
				OnLocalize();
		}

		/// <summary>Looks the term up, lets the callback modify it, and writes it to the Text on this object.</summary>
		public void OnLocalize()
		{
			if (string.IsNullOrEmpty(Term))
				return;

			MainTranslation = ScriptLocalization.Get(Term);
			LocalizeCallBack.Execute();

			Text text = GetComponent<Text>();
			if (text != null)
				text.text = MainTranslation;
		}
	}
}
