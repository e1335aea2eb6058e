/*
 * Holds the aspect-ratio presets that GameUtils.GetResolutionTable searches for the entry nearest
 * to Screen.height / Screen.width. AdjustCameraParam then applies the chosen cameraSize as the
 * main camera's orthographic size and its positions as the camera's x and y.
 */
using UnityEngine;

/// <summary>
/// Rates run from 0.5625 to 0.75, so landscape screens match closely; a 1024x768 screen gives 0.75
/// and selects size 380 with y 60.
/// </summary>
public static class ResolutionTable{
    /// <summary>
    /// 解像度テーブル
    /// </summary>
    public static readonly Table[] RESOLUTION_TABLE = new Table[]
    {
        new Table(9.0f / 16f, 320f, 0.0f, 0.0f),
        new Table(3.0f / 5f, 320f, 0.0f, 0.0f),
        new Table(5.0f / 8f, 350f, 0.0f, 30f),
        new Table(2.0f / 3f, 370f, 0.0f, 50f),
        new Table(3.0f / 4f, 380f, 0.0f, 60f),
    };  
    /// <summary>
    /// 解像度テーブル
    /// </summary>
    public struct Table
    {
        /// <summary>
        /// 縦横の比率
        /// </summary>
        public float rate;

        /// <summary>
        /// カメラの水平視野の大きさ
        /// </summary>
        public float cameraSize;

        /// <summary>
        /// カメラのポジションX
        /// </summary>
        public float cameraPositionX;

        /// <summary>
        /// カメラのポジションY
        /// </summary>
        public float cameraPositionY;

        public Table(float rate, float cameraSize, float cameraPositionX, float cameraPositionY)
        {
            this.rate = rate;
            this.cameraSize = cameraSize;
            this.cameraPositionX = cameraPositionX;
            this.cameraPositionY = cameraPositionY;
        }
    }
}
