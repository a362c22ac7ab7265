// Stand-in for the Unity engine's Animator: parameters, layer weights and the played state per layer
// (no state machine; a state's normalizedTime runs over one second of game time), and AnimationClip.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        class LayerState
        {
            public string name = "", previous;
            public float start, offset, fade;
            public float weight;
        }

        Dictionary<string, float> parameters = new Dictionary<string, float>();
        Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();

        LayerState Layer(int layer)
        {
            if (!layers.TryGetValue(layer, out var state))
                layers[layer] = state = new LayerState { weight = layer == 0 ? 1 : 0 };
            return state;
        }

        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? v : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => GetFloat(name) != 0;
        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public int GetInteger(string name) => (int)GetFloat(name);
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => SetBool(name, true);

        public float GetLayerWeight(int layer) => Layer(layer).weight;
        public void SetLayerWeight(int layer, float weight) => Layer(layer).weight = weight;

        /// <summary>Starts <paramref name="stateName"/> at <paramref name="normalizedTime"/>; by default a state
        /// already playing goes on and another starts from 0.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var state = Layer(layer < 0 ? 0 : layer);
            if (float.IsNegativeInfinity(normalizedTime) && state.name == stateName) return;
            state.previous = state.name;
            state.name = stateName;
            state.start = Time.time;
            state.offset = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
            state.fade = 0;
        }

        /// <summary>Plays the state at once and reports a transition "Old -> New" for the fade's duration.</summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1)
        {
            Play(stateName, layer, 0);
            Layer(layer < 0 ? 0 : layer).fade = fixedTransitionDuration;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            var state = Layer(layer);
            return new AnimatorStateInfo(state.name, state.offset + Time.time - state.start);
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layer)
        {
            var state = Layer(layer);
            bool fading = Time.time - state.start < state.fade;
            return new AnimatorTransitionInfo(fading ? state.previous + " -> " + state.name : "");
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        public AnimatorStateInfo(string name, float normalizedTime)
        {
            this.name = name;
            this.normalizedTime = normalizedTime;
        }

        /// <summary>Played time in state lengths (one second each) since the state began.</summary>
        public float normalizedTime { get; }

        public bool IsName(string name) => this.name == name;
    }

    public struct AnimatorTransitionInfo
    {
        readonly string name;

        public AnimatorTransitionInfo(string name) { this.name = name; }

        public bool IsName(string name) => this.name != "" && this.name == name;
    }

    public class AnimationClip : Object
    {
    }
}
