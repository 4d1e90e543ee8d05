using UnityEngine;

/// <summary>
/// Plays a named clip of a control's Animation by stepping its time by hand, so it runs while the
/// game is paused (Time.timeScale 0); the owner calls Update with the real frame time.
/// </summary>
public class ManualAnimation
{
	Animation m_animation;
	string m_clipName;
	float m_time;
	bool m_playing;

	public ManualAnimation(PackedSprite sprite, string clipName) : this(sprite.animation, clipName) { }

	public ManualAnimation(UIButton button, string clipName) : this(button.animation, clipName) { }

	ManualAnimation(Animation animation, string clipName)
	{
		m_animation = animation;
		m_clipName = clipName;
	}

	public void Play()
	{
		m_time = 0f;
		m_playing = true;
		m_animation.Play(m_clipName);
		m_animation[m_clipName].speed = 0f;
		Sample();
	}

	public void Update(float deltaTime)
	{
		if (!m_playing)
			return;
		AnimationState state = m_animation[m_clipName];
		m_time += deltaTime;
		if (state.wrapMode == WrapMode.Loop)
		{
			m_time = Mathf.Repeat(m_time, state.length);
		}
		else if (m_time >= state.length)
		{
			m_time = state.length;
			m_playing = false;
		}
		Sample();
	}

	void Sample()
	{
		m_animation[m_clipName].time = m_time;
		m_animation.Sample();
	}
}
