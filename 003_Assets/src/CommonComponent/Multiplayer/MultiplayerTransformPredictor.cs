using SelteRen;

/// <summary>
/// 定義 多人同步的 Transform 位移/旋轉 的 預測型別，延用 並 增強 MPK Lib 的功能
/// 
/// 2022/05/01
/// 1. 初版定義 MultiplayerTransformPredictor
/// </summary>

namespace CommonComponent.Multiplayer
{
    /// <summary>
    /// 實作 多人同步的 Transform 的 預測器
    /// - Source -> Predict
    /// </summary>
    public class MultiplayerTransformPredictor : TransformPredictor
    {
        /// <summary>
        /// SetLerpSpeed casts back to these two concrete Simple* types. Assigning any other
        /// prediction type here would make that cast throw InvalidCastException. Scale is never
        /// lerped.
        /// </summary>
        public MultiplayerTransformPredictor()
        {
            positionPrediction = new SimplePositionPrediction();
            rotationPrediction = new SimpleRotationPrediction();
            scalePrediction = new NoneScalePrediction();
        }

        /// <summary>
        /// 設定 位移/旋轉 的平滑插補速度
        /// (Smooth lerp just need to calc once when the transform is changed)
        /// </summary>
        /// <param name="lerpSpeed"></param>
        public void SetLerpSpeed(float lerpSpeed)
        {
            ((SimplePositionPrediction)positionPrediction).SetLerpSpeed(lerpSpeed);
            ((SimpleRotationPrediction)rotationPrediction).SetLerpSpeed(lerpSpeed);
        }
    }
}
