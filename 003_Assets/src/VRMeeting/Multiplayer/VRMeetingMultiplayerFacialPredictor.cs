using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;

namespace VRMeeting.Multiplayer {
	/// <summary>
	/// Eye gaze and face blend shape weights of another player, smoothed between the updates that arrive over the network
	/// </summary>
	public class VRMeetingMultiplayerFacialPredictor {
		/// <summary>
		/// Fraction of the remaining gap closed on each Get call, not per second. For a weight
		/// going from 0 to 1 the reads are 0.3, 0.51 and 0.657, so the smoothing speed depends on
		/// how often Get is called.
		/// </summary>
		private const float WeightLerpSpeed = 0.3f;

		private readonly SimplePositionPrediction leftEyeGazePrediction = new SimplePositionPrediction();
		private readonly SimplePositionPrediction rightEyeGazePrediction = new SimplePositionPrediction();

		private readonly Dictionary<EyeShape_v2, float> latestEyeWeightings = new Dictionary<EyeShape_v2, float>();
		private readonly Dictionary<EyeShape_v2, float> currentEyeWeightings = new Dictionary<EyeShape_v2, float>();
		private readonly Dictionary<LipShape_v2, float> latestLipWeightings = new Dictionary<LipShape_v2, float>();
		private readonly Dictionary<LipShape_v2, float> currentLipWeightings = new Dictionary<LipShape_v2, float>();
		private bool isEyeFacialValid = false;
		private bool isLipFacialValid = false;

		public void SetLeftEyeGazeDirection(Vector3 direction) {
			leftEyeGazePrediction.SetPosition(direction);
		}

		public void SetRightEyeGazeDirection(Vector3 direction) {
			rightEyeGazePrediction.SetPosition(direction);
		}

		public void SetEyeFacial(Dictionary<EyeShape_v2, float> weightings) {
			// A null update is ignored; the previous weights and the validity flag stay as they
			// were.
			if(weightings == null) {
				return;
			}
			// On the first update, current is seeded with the received values, so the face starts
			// there instead of easing in from zero.
			CopyLatest(weightings, latestEyeWeightings, currentEyeWeightings, !isEyeFacialValid);
			isEyeFacialValid = true;
		}

		public void SetLipFacial(Dictionary<LipShape_v2, float> weightings) {
			if(weightings == null) {
				return;
			}
			CopyLatest(weightings, latestLipWeightings, currentLipWeightings, !isLipFacialValid);
			isLipFacialValid = true;
		}

		public bool IsLeftEyeGazeDirectionValid() {
			return leftEyeGazePrediction.IsValid();
		}

		public bool IsRightEyeGazeDirectionValid() {
			return rightEyeGazePrediction.IsValid();
		}

		public bool IsEyeFacialValid() {
			return isEyeFacialValid;
		}

		public bool IsLipFacialValid() {
			return isLipFacialValid;
		}

		public Vector3 GetLeftEyeGazeDirection() {
			// Normalized because the predicted vector need not keep unit length between updates; a
			// zero vector stays zero.
			return leftEyeGazePrediction.GetPosition().normalized;
		}

		public Vector3 GetRightEyeGazeDirection() {
			return rightEyeGazePrediction.GetPosition().normalized;
		}

		public Dictionary<EyeShape_v2, float> GetEyeFacial() {
			return LerpToLatest(latestEyeWeightings, currentEyeWeightings);
		}

		public Dictionary<LipShape_v2, float> GetLipFacial() {
			return LerpToLatest(latestLipWeightings, currentLipWeightings);
		}

		private static void CopyLatest<T>(Dictionary<T, float> source, Dictionary<T, float> latest, Dictionary<T, float> current, bool isFirst) {
			latest.Clear();
			foreach(var pair in source) {
				latest[pair.Key] = pair.Value;
				// New keys are seeded too. Keys missing from the latest update stay in current but
				// are no longer lerped or returned.
				if(isFirst || !current.ContainsKey(pair.Key)) {
					current[pair.Key] = pair.Value;
				}
			}
		}

		private static Dictionary<T, float> LerpToLatest<T>(Dictionary<T, float> latest, Dictionary<T, float> current) {
			var result = new Dictionary<T, float>(latest.Count);
			foreach(var pair in latest) {
				float value;
				// When the key is absent, TryGetValue leaves value at 0, so the lerp then starts
				// from zero.
				current.TryGetValue(pair.Key, out value);
				value = Mathf.Lerp(value, pair.Value, WeightLerpSpeed);
				current[pair.Key] = value;
				result[pair.Key] = value;
			}
			return result;
		}
	}
}
