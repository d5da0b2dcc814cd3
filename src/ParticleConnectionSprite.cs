/*
 * Moves a particle sprite from a connection's start toward its end, and scales the animator so one
 * clip play spans the trip. Awake computes the shared state hash once and an end inset of 1.5
 * times the renderer's half-width. FlipConnection sets the type from the chip's class and rebuilds
 * the connection with its ends swapped.
 */
using UnityEngine;
using DG.Tweening;

public class ParticleConnectionSprite : ConnectionSprite
{
	public static int animStateHash = -1;

	float widthOffset;
	public new void Awake()
	{
		base.Awake ();
		if (animStateHash == -1)
		{
			animStateHash = Animator.StringToHash("connection particle");
		}

		widthOffset = GetComponent<Renderer>().bounds.extents.x * 1.5f;
	}

	public void FlipConnection(Chip chip)
	{
		connection.connectionType = chip  as ExcitatoryChip != null ? Connection.ConnectionType.Excitatory : chip as InhibitoryChip != null ? Connection.ConnectionType.Inhibitory : Connection.ConnectionType.Pullout;
		CreateConnection(connection, end, start);
	}

	public new void StartAnimation()
	{

		base.StartAnimation();
		// Speed is reset to 1 before reading the clip length so it is not already
		// scaled.
		anim.speed = 1;
		float clipLength = anim.GetCurrentAnimatorStateInfo(0).length;

		float connectionTime = TimerBar.singleton.secondsPerSample * connectionLength;

		transform.position = start;
		Vector3 dest = Vector3.MoveTowards(start, end, connectionLength - widthOffset);
		transform.DOMove(dest, connectionTime).OnComplete(StopAnimation);
		// With 0.1 secondsPerSample and length 5, the trip takes 0.5 s, so a 1 s clip plays at
		// speed 2.
		anim.speed = clipLength / connectionTime;

		anim.Play(animStateHash, 0, 0f);
	}
}
