// Stand-in for the DragonBones runtime: an armature component whose animation keeps whether it
// plays, and BaseDemo, which calls OnUpdate from its Update. Nothing is drawn.
using UnityEngine;

namespace DragonBones
{
    public class Animation
    {
        bool playing;

        public void Play(string animationName = null, int playTimes = -1) => playing = true;

        public void Stop(string animationName = null) => playing = false;
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        public Animation animation { get; } = new Animation();
    }
}

public class BaseDemo : MonoBehaviour
{
    protected bool _isCreateBackground = true;

    protected virtual void OnUpdate() { }

    void Update() => OnUpdate();
}
