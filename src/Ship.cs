/*
 * Moves the player's craft along its own forward axis at a speed that ramps toward a rising
 * target, turning it with the left stick through yaw and pitch that decay back toward straight
 * ahead and keeping it inside side and vertical limits. Update chooses steering or crash tumbling
 * based on crashingTime, which is -1 in flight and set to 3 seconds by Crash. When the crash timer
 * expires it ends the run. After either branch, position advances and UpdateRotation rebuilds the
 * rotation quaternion from the three angles.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xen;
using Xen.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Charge
{
	public class Ship : DrawableObject
	{
		public const float MAX_YAW = 0.5f;
		public const float MAX_YAWSPEED = 0.005f;
		public const float YAWSPEED_CHANGE = 0.01f;
		public const float YAW_SLOW_RANGE = 0.1f;

		public const float MAX_PITCH = 0.5f;
		public const float MAX_PITCHSPEED = 0.005f;
		public const float PITCHSPEED_CHANGE = 0.01f;
		/// <summary>
		/// During a crash, yaw or pitch speed reverses once the angle passes ±1.8 radians, so the
		/// tumble rocks instead of flipping.
		/// </summary>
		const float MAX_CRASH_PITCH_YAW = 1.8f;
		public const float PITCH_SLOW_RANGE = 0.1f;

		public const float MAX_ACCEL = 40f;

		/// <summary>
		/// Crash picks each spin speed from the range between -value and +value.
		/// </summary>
		public const float CRASH_ROLL = 7;
		public const float CRASH_PITCH = 3;
		public const float CRASH_YAW = 3;

		/// <summary>
		/// Internal speed units. SpeedMph converts them, and its setter changes only targetSpeed,
		/// so the actual speed still ramps under MAX_ACCEL.
		/// </summary>
		float speed;
		float targetSpeed;

		float yaw;
		float pitch;
		float roll;

		float yawSpeed;
		float pitchSpeed;
		float rollSpeed;

		float sideSteerStrength;
		float upSteerStrength;
		float sideSteerStrengthSpeedMult;
		float upSteerStrengthSpeedMult;

		float speedIncreasePerSec;

		float turnDrag;
		float centreDrag;

		float crashingTime;

		/// <summary>
		/// targetSpeed grows only on frames after one where speed was not clamped by MAX_ACCEL, so
		/// the target does not run ahead while speed is still catching up.
		/// </summary>
		bool bCanIncrease;

		public float SpeedMph { get { return speed * ChargeGame.SPEED_TO_MPH; } set { targetSpeed = value / ChargeGame.SPEED_TO_MPH; } }
		public float SpeedIncreasePerSec { get { return speedIncreasePerSec * ChargeGame.SPEED_TO_MPH; } set { speedIncreasePerSec = value / ChargeGame.SPEED_TO_MPH; } }
		public float CrashingTime { get { return crashingTime; } set { crashingTime = value; } }

		public Ship()
		{
			Reset();
		}

		public void Reset()
		{
			yaw = 0;
			pitch = 0;
			roll = 0;

			yawSpeed = 0;
			pitchSpeed = 0;

			sideSteerStrength = 0.4f;
			upSteerStrength = 0.4f;

			sideSteerStrengthSpeedMult = 0.04f;
			upSteerStrengthSpeedMult = 0.04f;

			// The ship starts at rest with target 10, so it accelerates over its first frames.
			targetSpeed = 10f;
			speed = 0;

			turnDrag = 0.85f;
			centreDrag = 0.96f;

			speedIncreasePerSec = 1f;

			position = new Vector3(0, 0, 0);
			rotation = new Quaternion(0, 0, 0, 1);

			bCanIncrease = false;
			crashingTime = -1;
		}

		/// <summary>
		/// Each angle is wrapped once toward the range -π to π. The yaw-pitch-roll quaternion is
		/// then conjugated by a 90° turn about X, so yaw turns about Z and roll turns about the Y
		/// axis the ship moves along.
		/// </summary>
		private void UpdateRotation()
		{
			if (yaw > ChargeGame.PI)
				yaw -= ChargeGame.TWOPI;
			if (yaw < -ChargeGame.PI)
				yaw += ChargeGame.TWOPI;

			if (pitch > ChargeGame.PI)
				pitch -= ChargeGame.TWOPI;
			if (pitch < -ChargeGame.PI)
				pitch += ChargeGame.TWOPI;

			if (roll > ChargeGame.PI)
				roll -= ChargeGame.TWOPI;
			if (roll < -ChargeGame.PI)
				roll += ChargeGame.TWOPI;

			rotation = Quaternion.CreateFromYawPitchRoll(yaw,pitch,roll);

			Quaternion rot90 = Quaternion.CreateFromAxisAngle(new Vector3(1, 0, 0), ChargeGame.HALFPI);
			Quaternion rotconj90 = rot90;
			rotconj90.Conjugate();

			rotation = rot90 * rotation * rotconj90;
		}

		public void DebugAdjust()
		{
			if (XInputHelper.GamePads[ChargeGame.ControllerIdx].APressed)
				targetSpeed += 5f;
			if (XInputHelper.GamePads[ChargeGame.ControllerIdx].BackPressed)
				ChargeGame.TheGame.InvertY = !ChargeGame.TheGame.InvertY;
		}

		public void UpdateSteering(Xen.UpdateState state)
		{
			float delta = state.DeltaTimeSeconds;

			if(ChargeGame.SPEED_BUTTON)
				if (XInputHelper.GamePads[ChargeGame.ControllerIdx].APressed)
					targetSpeed += 5f;

			if (XInputHelper.GamePads[ChargeGame.ControllerIdx].BackPressed)
				ChargeGame.TheGame.InvertY = !ChargeGame.TheGame.InvertY;


			// Example: speedIncreasePerSec 1 at delta 1/60 adds about 0.017 to the target each
			// frame.
			if (bCanIncrease)
				targetSpeed += delta * speedIncreasePerSec;
			bCanIncrease = true;

			// At 40 units per second and delta 1/60, speed changes by at most about 0.67 per
			// frame, so going from 0 to 10 takes 15 frames.
			float diff = targetSpeed - speed;
			if (diff > MAX_ACCEL*delta)
			{
				bCanIncrease = false;
				diff = MAX_ACCEL * delta;
			}
			if (diff < -MAX_ACCEL * delta)
			{
				bCanIncrease = false;
				diff = -MAX_ACCEL * delta;
			}
			
			speed += diff;

			float xThumb = -XInputHelper.GamePads[ChargeGame.ControllerIdx].ThumbStickLeftX;

			// The stick adds turn speed that grows with speed, and both drags apply per frame, not
			// per second. At speed 10, yawSpeed is multiplied by 0.8495 and yaw by 0.956 each
			// frame, pulling the ship back to straight ahead.
			yawSpeed += xThumb * (sideSteerStrength + sideSteerStrengthSpeedMult * speed) * 0.1f;
			yawSpeed *= (turnDrag - 0.00005f * speed);
			yaw += delta * yawSpeed;
			yaw *= (centreDrag - 0.0004f*speed);

			// At a side limit, a yaw still heading outward is nudged back by 0.01, outward turn
			// speed is zeroed, and the position is clamped.
			if (yaw < 0f && position.X > ChargeXenApp.SHIP_POS_MAXSIDE)
			{
				yaw += 0.01f;
				if (yawSpeed < 0f) yawSpeed = 0f;
				position.X = ChargeXenApp.SHIP_POS_MAXSIDE;
			}
			else if (yaw > 0f && position.X < -ChargeXenApp.SHIP_POS_MAXSIDE)
			{
				yaw -= 0.01f;
				if (yawSpeed > 0f) yawSpeed = 0f;
				position.X = -ChargeXenApp.SHIP_POS_MAXSIDE;
			}

			// Pushing up gives negative pitch unless InvertY flips it.
			float yThumb = -XInputHelper.GamePads[ChargeGame.ControllerIdx].ThumbStickLeftY;
			
			if (ChargeGame.TheGame.InvertY)
				yThumb = -yThumb;

			pitchSpeed += (yThumb) * (upSteerStrength + upSteerStrengthSpeedMult * speed) * 0.1f;
			pitchSpeed *= (turnDrag - 0.00005f * speed);
			pitch += delta * pitchSpeed;
			pitch *= (centreDrag - 0.0004f * speed);

			// The vertical limits work like the side ones but with a larger 0.04 nudge.
			if (pitch > 0f && position.Z > ChargeXenApp.SHIP_POS_MAXUP)
			{
				pitch -= 0.04f;
				if (pitchSpeed > 0f) pitchSpeed = 0f;
				position.Z = ChargeXenApp.SHIP_POS_MAXUP;
			}
			else if (pitch < 0f && position.Z < -ChargeXenApp.SHIP_POS_MAXUP)
			{
				pitch += 0.04f;
				if (pitchSpeed < 0f) pitchSpeed = 0f;
				position.Z = -ChargeXenApp.SHIP_POS_MAXUP;
			}
		}

		public void Crash()
		{
			crashingTime = 3;
			// NextDouble lies in [0, 1), so each speed lies in (-C, C]. Example: CRASH_ROLL 7 with
			// a draw of 0.25 gives 3.5.
			pitchSpeed = CRASH_PITCH - ((float)ChargeGame.GeneralRandom.NextDouble() * 2 * CRASH_PITCH);
			yawSpeed = CRASH_YAW - ((float)ChargeGame.GeneralRandom.NextDouble() * 2 * CRASH_YAW);
			rollSpeed = CRASH_ROLL - ((float)ChargeGame.GeneralRandom.NextDouble() * 2 * CRASH_ROLL);

			ChargeGame.SoundManager.ChangeVolume(0.6f);

			if (Guide.IsTrialMode && ChargeGame.TheGame.TrialOver)
			{
				ChargeGame.SoundManager.ChangeVolume(0.3f);
				ChargeGame.SoundManager.PlaySFX(SoundManager.SFX_TRIAL, 1f);
			}
			else
				ChargeGame.SoundManager.PlaySFX(SoundManager.SFX_CRASH, 0.5f);
		}

		public void UpdateCrashing(Xen.UpdateState state)
		{
			float delta = state.DeltaTimeSeconds;
			pitch += pitchSpeed * delta;
			yaw += yawSpeed * delta;
			roll += rollSpeed*delta;

			// A position past ±6.5 on Z or ±6 on X is snapped back just inside the limit.
			if (position.Z > 6.5f)
				position.Z = 6.3f;
			else if (position.Z < -6.5f)
				position.Z = -6.3f;
			if (position.X > 6f)
				position.X = 5.8f;
			else if (position.X < -6f)
				position.X = -5.8f;
			if(yaw > MAX_CRASH_PITCH_YAW && yawSpeed > 0f)
				yawSpeed = -yawSpeed;
			if(yaw < -MAX_CRASH_PITCH_YAW && yawSpeed < 0f)
				yawSpeed = -yawSpeed;
			if(pitch > MAX_CRASH_PITCH_YAW && pitchSpeed > 0f)
				pitchSpeed = -pitchSpeed;
			if(pitch < -MAX_CRASH_PITCH_YAW && pitchSpeed < 0f)
				pitchSpeed = -pitchSpeed;

		}

		public void Update(Xen.UpdateState state)
		{
			float delta = state.DeltaTimeSeconds;
			// A positive crashingTime means the ship is crashing, so steering input is ignored
			// until the timer runs out.
			if (crashingTime <= 0f)
			{
				UpdateSteering(state);
			}
			else
			{
				UpdateCrashing(state);

				crashingTime -= delta;
				// When the crash ends, a finished trial resets TheXen and returns to the front end
				// on black, otherwise MainScreen.Dead runs. Both paths stop TheXen.
				if (crashingTime <= 0f)
				{
					crashingTime = -1;
					if (Guide.IsTrialMode && ChargeGame.TheGame.TrialOver)
					{
						ChargeGame.TheXen.Reset(false);
						ChargeGame.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_BLACK);
					}
					else
						ChargeGame.MainScreen.Dead();

					ChargeGame.TheXen.Running = false;
				}
			}

			// While crashing, velocity is not rotated, so the ship keeps moving along Y as it
			// tumbles.
			Vector3 velocity = new Vector3(0,speed*delta,0);
			if (crashingTime < 0f)
				velocity = Vector3.Transform(velocity, rotation);
			position = position + velocity;

			// Rotation is rebuilt last, so drawing and the next frame's movement use this frame's
			// angles.
			UpdateRotation();
		}

	}
}
