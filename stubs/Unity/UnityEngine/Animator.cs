// Stand-in for UnityEngine.Animator: records triggers and floats; Play(state) runs a clip of the length the scene gives
// it (1 s when it gives none) and sends the scene's animation events at their times.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float lengthValue;
        internal float normalizedTimeValue;
        internal string stateName;

        public float length => lengthValue;
        public float normalizedTime => normalizedTimeValue;
    }

    public class Animator : Behaviour
    {
        // What the scene gives: the clip length of each state, its animation events, the state it starts in.
        internal Dictionary<string, float> clipLengths = new Dictionary<string, float>();
        internal Dictionary<string, List<(float time, string function)>> clipEvents = new Dictionary<string, List<(float, string)>>();
        internal string defaultState;

        [NonSerialized] internal string state;
        [NonSerialized] internal float stateTime;
        [NonSerialized] internal readonly List<string> triggers = new List<string>();
        [NonSerialized] internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal float speedValue = 1f;

        public float speed { get => speedValue; set => speedValue = value; }

        public static int StringToHash(string name) => name.GetHashCode();

        /// <summary>
        /// In this stub a trigger only records its name and never changes the state, while Unity's
        /// Animator would take a transition that the trigger allows.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(int id, float value) => floats["#" + id] = value;

        float Length(string s) => s != null && clipLengths.TryGetValue(s, out float l) ? l : 1f;

        /// <summary>
        /// The layer argument is ignored here; Unity plays the state on that layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            stateTime = normalizedTime * Length(stateName);
        }

        public void Rebind()
        {
            state = defaultState;
            stateTime = 0f;
            triggers.Clear();
            floats.Clear();
        }

        public void Update(float deltaTime) => Tick(deltaTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = Length(state);
            return new AnimatorStateInfo { lengthValue = length, normalizedTimeValue = stateTime / length, stateName = state };
        }

        internal void Tick(float deltaTime)
        {
            if (state == null) return;
            float from = stateTime;
            stateTime += deltaTime * speedValue;
            if (!clipEvents.TryGetValue(state, out var events)) return;
            foreach (var (time, function) in events)
                if (time > from && time <= stateTime || (from == 0f && time == 0f && stateTime > 0f))
                    gameObject.SendMessage(function);
        }
    }
}
