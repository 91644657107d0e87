/*
 * Drives a VRAvatarIK solver whose elbow bend goals are dummy GameObjects positioned from
 * estimated or supplied elbow positions. Initialize creates five dummies, optionally instantiates
 * the avatar's learning prefab and wires the dummies into its MachineLearningRunner, then points
 * the solver's head, hand and bend targets at them. Each UpdateController call skips idle poses;
 * with estimation on, it rejects frames whose HMD or hand positions are out of range, otherwise
 * feeds the final HMD and controllers to the runner, pushes the elbows outward and rate-limits
 * abnormal-elbow logging. An optional cube and on-screen text show the data, and Deinitialize
 * disables the solver and destroys the dummies.
 */
using RootMotion.FinalIK;
using UnityEngine;
using VRAvatar.MachineLearning;

namespace VRAvatar
{
	/// <summary>
	/// VRIK與Machine Learning Algo控制器類別
	/// 使用RootMotion套件VRIK與Machine Learning Algorithm所推導出肘部位置決定
	/// </summary>
	public class VRIKMachineLearningController : BaseIKController
    {
		// Constant Variables

		private readonly float AbnormalRelativeRange = 10f;								// 獲取角色手部或肘部異常數值搜索半徑
		/// <summary>
		/// Any world coordinate with absolute value at or above 1000 counts as abnormal; the
		/// relative range of 10 applies to offsets from the HMD.
		/// </summary>
		private readonly float AbnormalGlobalRange = 1000f;                             // 獲取角色Hmd, 左手和右手的全域異常數值搜索半徑
		private readonly string HeadName = "Head";										// 角色Hmd的名稱
		/// <summary>
		/// Enum names are used as labels so log messages match the HandMode values.
		/// </summary>
		private readonly string LeftHandName = HandMode.Left.ToString();				// 角色左手名稱
		private readonly string RightHandName = HandMode.Right.ToString();				// 角色右手名稱

        // Member Variables

        private VRAvatarIK ik;															// VRAvatar逆向運動學套件
		/// <summary>
		/// Fetched from the avatar controller's GameObject; its animation pose decides whether
		/// UpdateController does anything.
		/// </summary>
		private VRAvatarPoseModifier poseModifier;

		/// <summary>
		/// Handed to the runner as its HMD and hand objects; headDummy also anchors the on-screen
		/// log.
		/// </summary>
		private GameObject headDummy;													// 機器學習Hmd
		private GameObject leftHandDummy;												// 機器學習左手
		private GameObject rightHandDummy;												// 機器學習右手
		/// <summary>
		/// Elbow dummies are the solver's bend goals and, with estimation on, the runner's elbow
		/// objects.
		/// </summary>
		private GameObject leftElbowDummy;                                              // 機器學習左手肘位置物件
        private GameObject rightElbowDummy;												// 機器學習右手肘位置物件

		/// <summary>
		/// Parented to the elbow dummies and present only while visualization is on.
		/// </summary>
		private GameObject leftElbowCube;												// 左手肘位置示意物件
		private GameObject rightElbowCube;												// 右手肘位置示意物件

		private GameObject infoObject;													// 機器學習log資訊物件
        private TextMesh infoTextMesh;													// 機器學習log文字物件
        
		/// <summary>
		/// Read from AvatarData.Height only when estimating elbows; also printed in the log text.
		/// </summary>
		private float playerHmdHeight;													// 角色的Hmd高度

		/// <summary>
		/// Set only by ToggleElbowVisualization, and only for the local avatar.
		/// </summary>
		private bool isLogging;															// 是否記錄log資訊
		/// <summary>
		/// Gates every Debug.LogErrorFormat in the Detect methods; it starts false.
		/// </summary>
		private bool isPrintAbnormalValues;												// 是否印出異常數值

		private Vector3? leftElbowPositionData;											// 左手肘位置暫存
		private Vector3? rightElbowPositionData;										// 右手肘位置暫存
		
		/// <summary>
		/// realtimeSinceStartup stamp of the last reported abnormal elbow, limiting reports to one
		/// per second.
		/// </summary>
		private float lastPrintTime;													// 最後記錄機器學習異常情況時間
        
        private MachineLearningRunner machineLearningRunner;                            // 機器學習執行對象
        /// <summary>
        /// Instantiated from the avatar's prefab and destroyed with the dummies in Deinitialize.
        /// </summary>
        private GameObject machineLearningAlgo;											// 機器學習執行物件

		// Public Functions

		/// <summary>
		/// VRIK與Machine Learning控制器初始化
		/// </summary>
		public override void Initialize()
        {
			// The dummies must exist before the runner and the bend goals in SetCommonIK take
			// their transforms.
			InstantiateDummyObjects();

            if (AvatarController.EstimateElbows)
			{
				machineLearningAlgo = Instantiate(AvatarController.MachineLearningAlgorithmPrefab);
				machineLearningRunner = machineLearningAlgo.GetComponent<MachineLearningRunner>();
				machineLearningRunner.Hmd = headDummy;
				machineLearningRunner.LeftHand = leftHandDummy;
				machineLearningRunner.RightHand = rightHandDummy;
				machineLearningRunner.LeftElbow = leftElbowDummy;
				machineLearningRunner.RightElbow = rightElbowDummy;
                // From here on the avatar controller's elbow transforms are these dummies, which
                // UpdateController reads back when offsetting.
                AvatarController.LeftElbow = leftElbowDummy.transform;
                AvatarController.RightElbow = rightElbowDummy.transform;

                playerHmdHeight = AvatarController.AvatarData.Height;
                // The height is read once here; a later change to AvatarData is not passed to the
                // runner.
                machineLearningRunner.Initialize(playerHmdHeight);
			}

			SetCommonIK();
			// UpdateController dereferences poseModifier, so Initialize must run first and the
			// avatar controller needs a VRAvatarPoseModifier.
			poseModifier = AvatarController.GetComponent<VRAvatarPoseModifier>();
		}

		/// <summary>
		/// VRIK與Machine Learning控制器更新
		/// </summary>
		public override void UpdateController()
        {
			// In standing or sitting idle the method returns at once, so elbows keep their last
			// positions and the log text is not refreshed.
			if (poseModifier.AnimationController.Pose == PoseType.StandIdle
				|| poseModifier.AnimationController.Pose == PoseType.SitIdle)
			{
				return;
			}

			if (AvatarController.EstimateElbows)
			{
				var hmd = AvatarController.FinalHmd.transform;
				var leftHand = AvatarController.FinalLeftController.transform;
				var rightHand = AvatarController.FinalRightController.transform;

                // The frame is discarded when any tracked position has a coordinate of magnitude
                // 1000 or more, or a hand is 10 or more from the HMD on any axis, e.g. a left hand
                // 12 units to the side; the elbows then keep their previous positions. The checks
                // short-circuit, so only the first failing device is logged.
                if (DetectGlobalPostitionAbnormal(HeadName, hmd.position.x, hmd.position.y, hmd.position.z)
					|| DetectGlobalPostitionAbnormal(LeftHandName, leftHand.position.x, leftHand.position.y, leftHand.position.z)
					|| DetectGlobalPostitionAbnormal(RightHandName, rightHand.position.x, rightHand.position.y, rightHand.position.z)
					|| DetectOneHandPositionAbnormal(LeftHandName, leftHand.position.x - hmd.position.x, leftHand.position.y - hmd.position.y, leftHand.position.z - hmd.position.z)
					|| DetectOneHandPositionAbnormal(RightHandName, rightHand.position.x - hmd.position.x, rightHand.position.y - hmd.position.y, rightHand.position.z - hmd.position.z))
				{
					// Do nothing temporary
				}
				else
				{
					// 骨架算出的肘部位置過於不自然，因此修正肘部位置到更合理區域
					machineLearningRunner.FeedHmdAndHandsInput(AvatarController.FinalHmd, AvatarController.FinalLeftController, AvatarController.FinalRightController);

					// 計算出左右手肘位置往左右偏移
					leftElbowDummy.transform.position = AvatarController.LeftElbow.position - 0.2f * AvatarController.FinalHmd.transform.right;	// 左手肘位置往左偏移0.2公尺
					// The left elbow moves along minus the HMD's right vector and the right elbow
					// along plus, so both move 0.2 units outward relative to where the head faces.
					rightElbowDummy.transform.position = AvatarController.RightElbow.position + 0.2f * AvatarController.FinalHmd.transform.right;	// 右手肘位置往右偏移0.2公尺

					// When set, both elbows are recomputed from AvatarController's elbow positions
					// with 0.5 outward and 0.5 along the HMD's forward vector.
					if (AvatarController.IsPushElbowOffsetTowardOut)
					{
						// 角色展現：1.自然下垂 2.散步 3.雙手抱胸 這些肘部極度內縮的姿態時，使用額外的手肘向兩側拋出功能
						leftElbowDummy.transform.position = AvatarController.LeftElbow.position - 0.5f * AvatarController.FinalHmd.transform.right + 0.5f * AvatarController.FinalHmd.transform.forward;	// 左手肘位置往左偏移0.5公尺並再往前0.5公尺
						rightElbowDummy.transform.position = AvatarController.RightElbow.position + 0.5f * AvatarController.FinalHmd.transform.right + 0.5f * AvatarController.FinalHmd.transform.forward;	// 右手肘位置往右偏移0.5公尺並再往前0.5公尺
					}

					// Runs only for accepted frames and after the offsets, so it checks the
					// positions the solver will use.
					DetectAndPrintElbowAbnormal();
				}
			}
			else
			{
				// Without estimation the dummies copy whatever elbow transforms the avatar
				// controller provides; a missing one leaves that dummy where it is.
				if (AvatarController.LeftElbow != null)
				{
					leftElbowDummy.transform.position = AvatarController.LeftElbow.position;
				}
				if (AvatarController.RightElbow != null)
				{
					rightElbowDummy.transform.position = AvatarController.RightElbow.position;
				}
			}

			// isLogging is true only for the local avatar with visualization on.
			if (isLogging)
			{
				ShowMachineLearningLogOnScreen();
			}
		}

		/// <summary>
		/// VRIK與Machine Learning控制器取消初始化
		/// </summary>
		public override void Deinitialize()
        {
			// The elbow cubes are children of the elbow dummies, so Unity destroys them with their
			// parents.
			ik.enabled = false;
			DestroyDummyObjects();
		}

		/// <summary>
		/// 打開/關閉機器學習左右手肘位置物件顯示
		/// </summary>
		/// <param name="isActive">是否打開</param>
		public void ToggleElbowVisualization(bool isActive)
		{
			isLogging = isActive && AvatarController.IsLocal;

			if (isActive)
			{
				// Each cube is built once and parented at zero local offset, so it follows its
				// dummy every frame without extra code.
				if (leftElbowCube == null)
				{
					leftElbowCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
					// A Unity primitive cube is 1 unit wide, so this makes a 5 cm marker.
					leftElbowCube.transform.localScale = Vector3.one * 0.05f;
					leftElbowCube.transform.parent = leftElbowDummy.transform;
					leftElbowCube.transform.localPosition = Vector3.zero;
					leftElbowCube.transform.localRotation = Quaternion.identity;

					if (AvatarController.IsLocal)
					{
						// Only the local avatar's cubes turn green; remote avatars keep the
						// primitive's default material.
						leftElbowCube.GetComponent<Renderer>().material.color = Color.green;
					}
				}

				if (rightElbowCube == null)
				{
					rightElbowCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
					rightElbowCube.transform.localScale = Vector3.one * 0.05f;
					rightElbowCube.transform.parent = rightElbowDummy.transform;
					rightElbowCube.transform.localPosition = Vector3.zero;
					rightElbowCube.transform.localRotation = Quaternion.identity;

					if (AvatarController.IsLocal)
					{
						rightElbowCube.GetComponent<Renderer>().material.color = Color.green;
					}
				}
			}
			else
			{
				// Destroyed objects compare equal to null in Unity, so the next enable rebuilds
				// the cubes even though the fields are not cleared.
				if (leftElbowCube != null)
				{
					Destroy(leftElbowCube);
				}
				if (rightElbowCube != null)
				{
					Destroy(rightElbowCube);
				}
				if (infoObject != null)
				{
					Destroy(infoObject);
				}
			}
		}

		private void DetectAndPrintElbowAbnormal()
        {
            // realtimeSinceStartup ignores Time.timeScale, so the one-second interval holds even
            // when the game is slowed or paused.
            float currentTime = Time.realtimeSinceStartup;
			var printInterval = 1f;
            // lastPrintTime moves only when an abnormality is found, so checks run every frame
            // until one is reported and then pause; e.g. a report at 10.3 s blocks the next until
            // after 11.3 s.
            if (currentTime - lastPrintTime > printInterval) // 每個printInterval印一次異常情況log
			{
				var hmd = AvatarController.FinalHmd.transform;
				var elbowL = leftElbowDummy.transform;
				var elbowR = rightElbowDummy.transform;
				bool isPrintLastTime = false;
				// HandMode picks which elbows are checked, matching the arms SetCommonIK gave bend
				// goals.
				if (AvatarController.HandMode == HandMode.Both)
				{
					// A zero position is treated as not yet set and skipped.
					if (elbowL.position != Vector3.zero)
					{
						isPrintLastTime = DetectOneHandElbowAbnormal(LeftHandName, elbowL.position.x - hmd.position.x, elbowL.position.y - hmd.position.y, elbowL.position.z - hmd.position.z, elbowL.position.x, elbowL.position.y, elbowL.position.z) || isPrintLastTime;
					}
					if (elbowR.position != Vector3.zero)
					{
						// The call sits left of the ||, so it always runs and logs even when the
						// left check already set the flag.
						isPrintLastTime = DetectOneHandElbowAbnormal(RightHandName, elbowR.position.x - hmd.position.x, elbowR.position.y - hmd.position.y, elbowR.position.z - hmd.position.z, elbowR.position.x, elbowR.position.y, elbowR.position.z) || isPrintLastTime;
					}
				}
				else if (AvatarController.HandMode == HandMode.Left)
				{
					if (elbowL.position != Vector3.zero)
					{
						isPrintLastTime = DetectOneHandElbowAbnormal(LeftHandName, elbowL.position.x - hmd.position.x, elbowL.position.y - hmd.position.y, elbowL.position.z - hmd.position.z, elbowL.position.x, elbowL.position.y, elbowL.position.z) || isPrintLastTime;
					}
				}
				else if (AvatarController.HandMode == HandMode.Right)
				{
					if (elbowR.position != Vector3.zero)
					{
						isPrintLastTime = DetectOneHandElbowAbnormal(RightHandName, elbowR.position.x - hmd.position.x, elbowR.position.y - hmd.position.y, elbowR.position.z - hmd.position.z, elbowR.position.x, elbowR.position.y, elbowR.position.z) || isPrintLastTime;
					}
				}

				if (isPrintLastTime)
				{
					lastPrintTime = currentTime;
				}
			}
		}

		/// <summary>
		/// Flags an elbow whose offset from the HMD reaches 10 on any axis or whose world
		/// coordinates fail the runner's IsValidNumber; it returns true whether or not logging is
		/// enabled, so the rate limit still advances.
		/// </summary>
		private bool DetectOneHandElbowAbnormal(string handName, float relateElbowX, float relateElbowY, float relateElbowZ, float absoluteElbowX, float absolteElbowY, float absoluteElbowZ)
        {
			if (Mathf.Abs(relateElbowX) >= AbnormalRelativeRange
				|| Mathf.Abs(relateElbowY) >= AbnormalRelativeRange
				|| Mathf.Abs(relateElbowZ) >= AbnormalRelativeRange
				|| machineLearningRunner.IsValidNumber(absoluteElbowX) == false
				|| machineLearningRunner.IsValidNumber(absolteElbowY) == false
				|| machineLearningRunner.IsValidNumber(absoluteElbowZ) == false)
			{
				if (isPrintAbnormalValues)
				{
					Debug.LogErrorFormat("[VRIKMachineLearningController::DetectAndPrintOneHandElbowAbnormal] {0} elbow abnormal detected isLocal:{1} userId: {2}\n{3}", handName, AvatarController.IsLocal, AvatarController.UserId, CreateTransformInfoString());
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// The test is inclusive, so a coordinate of exactly 1000 or -1000 is already abnormal.
		/// </summary>
		private bool DetectGlobalPostitionAbnormal(string deviceName, float positionX, float positionY, float positionZ)
		{
			if (Mathf.Abs(positionX) >= AbnormalGlobalRange
				|| Mathf.Abs(positionY) >= AbnormalGlobalRange
				|| Mathf.Abs(positionZ) >= AbnormalGlobalRange)
			{
				if (isPrintAbnormalValues)
				{
					Debug.LogErrorFormat("[VRIKMachineLearningController::DetectGlobalPostitionAbnormal] {0} global position abnormal detected isLocal:{1} userId: {2} position x: {3} y: {4} z: {5}", deviceName, AvatarController.IsLocal, AvatarController.UserId, positionX, positionY, positionZ);
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Same inclusive test on hand-minus-HMD offsets, e.g. 9.99 passes and 10 fails.
		/// </summary>
		private bool DetectOneHandPositionAbnormal(string handName, float relateHandX, float relateHandY, float relateHandZ)
        {
			if (Mathf.Abs(relateHandX) >= AbnormalRelativeRange
				|| Mathf.Abs(relateHandY) >= AbnormalRelativeRange
				|| Mathf.Abs(relateHandZ) >= AbnormalRelativeRange)
			{
				if (isPrintAbnormalValues)
				{
					Debug.LogErrorFormat("[VRIKMachineLearningController::DetectOneHandPositionAbnormal] {0} hand abnormal detected isLocal:{1} userId: {2} hand x: {3} y: {4} z: {5}", handName, AvatarController.IsLocal, AvatarController.UserId, relateHandX, relateHandY, relateHandZ);
				}
				return true;
			}

			return false;
		}

		private void ShowMachineLearningLogOnScreen()
        {
			// The text object is created on first use and again after ToggleElbowVisualization
			// destroys it.
			if (infoObject == null)
			{
				CreateInformationText();
			}

			// headDummy is null after Deinitialize, so the text is not placed.
			if (headDummy == null)
			{
				return;
			}

			// Puts the text 7 units ahead of and 1 unit below the head dummy.
			infoObject.transform.position = headDummy.transform.position + headDummy.transform.forward * 7f - headDummy.transform.up * 1f;
			// Its forward points away from the head dummy, so the TextMesh reads the right way
			// round from the viewer.
			infoObject.transform.forward = infoObject.transform.position - headDummy.transform.position;
			// Translate in Space.Self moves 3 units along the text's own left axis; the object's
			// 0.03 scale does not shrink this distance.
			infoObject.transform.Translate(3f * Vector3.left, Space.Self);
			infoTextMesh.text = CreateTransformInfoString();
		}

		private string CreateTransformInfoString()
        {
			// Produces 36 values: for the HMD, left hand, left elbow dummy, right hand and right
			// elbow dummy, position x,y,z then rotation quaternion x,y,z,w, followed by the player
			// height, each with two decimals.
			var headTransform = AvatarController.FinalHmd.transform;
			var leftHandTransform = AvatarController.FinalLeftController.transform;
			var leftElbowTransform = leftElbowDummy.transform;
            var rightHandTransform = AvatarController.FinalRightController.transform;
            var rightElbowTransform = rightElbowDummy.transform;

            string transformInfo =
                string.Format("Hmd: " +
                "{0:0.00},{1:0.00},{2:0.00},{3:0.00},{4:0.00},{5:0.00},{6:0.00}\n" +
                "left hand: " +
                "{7:0.00},{8:0.00},{9:0.00},{10:0.00},{11:0.00},{12:0.00},{13:0.00}\n" +
                "left elbow: " +
                "{14:0.00},{15:0.00},{16:0.00},{17:0.00},{18:0.00},{19:0.00},{20:0.00}\n" +
                "right hand: " +
                "{21:0.00},{22:0.00},{23:0.00},{24:0.00},{25:0.00},{26:0.00},{27:0.00}\n" +
                "right elbow: " +
                "{28:0.00},{29:0.00},{30:0.00},{31:0.00},{32:0.00},{33:0.00},{34:0.00}\n" +
                "Player height: {35:0.00}",
                headTransform.position.x, headTransform.position.y, headTransform.position.z,
                headTransform.rotation.x, headTransform.rotation.y, headTransform.rotation.z, headTransform.rotation.w,
                leftHandTransform.position.x, leftHandTransform.position.y, leftHandTransform.position.z,
                leftHandTransform.rotation.x, leftHandTransform.rotation.y, leftHandTransform.rotation.z, leftHandTransform.rotation.w,
                leftElbowTransform.position.x, leftElbowTransform.position.y, leftElbowTransform.position.z,
                leftElbowTransform.rotation.x, leftElbowTransform.rotation.y, leftElbowTransform.rotation.z, leftElbowTransform.rotation.w,
                rightHandTransform.position.x, rightHandTransform.position.y, rightHandTransform.position.z,
                rightHandTransform.rotation.x, rightHandTransform.rotation.y, rightHandTransform.rotation.z, rightHandTransform.rotation.w,
                rightElbowTransform.position.x, rightElbowTransform.position.y, rightElbowTransform.position.z,
                rightElbowTransform.rotation.x, rightElbowTransform.rotation.y, rightElbowTransform.rotation.z, rightElbowTransform.rotation.w,
                playerHmdHeight);

            return transformInfo;
        }

		private void CreateInformationText()
        {
			infoObject = new GameObject("MachineLearnigDataObject");
			// The large font size below is scaled down by 0.03 to set the text's size in the
			// world.
			infoObject.transform.localScale = new Vector3(0.03f, 0.03f, 0.03f);
			infoTextMesh = infoObject.AddComponent<TextMesh>();
			infoTextMesh.fontSize = 100;
			infoTextMesh.color = Color.yellow;
			infoTextMesh.alignment = TextAlignment.Left;

			MeshRenderer meshRenderer = infoTextMesh.GetComponent<MeshRenderer>();
			if (meshRenderer != null && meshRenderer.material != null)
			{
				// A render queue of 9999 draws the text after geometry with lower queues.
				meshRenderer.material.renderQueue = 9999;
			}
		}

		/// <summary>
		/// 實體化機器學習頭盔，左右手和左右手肘物件
		/// </summary>
		private void InstantiateDummyObjects()
        {
			// New GameObjects start at the scene root at the origin until something moves them.
			headDummy = new GameObject("MLHeadDummy");
			leftHandDummy = new GameObject("MLLeftHandDummy");
			rightHandDummy = new GameObject("MLRightHandDummy");
			leftElbowDummy = new GameObject("MLLeftElbowDummy");
			rightElbowDummy = new GameObject("MLRightElbowDummy");
		}

		/// <summary>
		/// 移除前述實體物件
		/// </summary>
		private void DestroyDummyObjects()
        {
			Destroy(headDummy);
			Destroy(leftHandDummy);
			Destroy(rightHandDummy);
			Destroy(leftElbowDummy);
			Destroy(rightElbowDummy);
			Destroy(machineLearningAlgo);
			// Fields are cleared so later null checks, such as in ShowMachineLearningLogOnScreen,
			// treat the objects as gone.
			headDummy = null;
			leftHandDummy = null;
			rightHandDummy = null;
			leftElbowDummy = null;
			rightElbowDummy = null;
			machineLearningAlgo = null;
		}

		/// <summary>
		/// 設定一般IK參數
		/// </summary>
		private void SetCommonIK()
        {
			// GetComponent looks only on this GameObject, so the VRAvatarIK must be attached
			// there.
			ik = GetComponent<VRAvatarIK>();
			ik.solver.spine.headTarget = AvatarController.Head;
			ik.solver.leftArm.target = AvatarController.LeftHand;
			ik.solver.rightArm.target = AvatarController.RightHand;

			// Only the arms selected by HandMode get a dummy bend goal; the other arm's bendGoal
			// is not set here.
			if (AvatarController.HandMode == HandMode.Both)
				{
					ik.solver.leftArm.bendGoal = leftElbowDummy.transform;
					ik.solver.rightArm.bendGoal = rightElbowDummy.transform;
				}
				else if (AvatarController.HandMode == HandMode.Left)
				{
					ik.solver.leftArm.bendGoal = leftElbowDummy.transform;
				}
				else if (AvatarController.HandMode == HandMode.Right)
				{
					ik.solver.rightArm.bendGoal = rightElbowDummy.transform;
				}
		}
	}
}
