// Stand-in for Unity's rendering enums (UnityEngine.Rendering, UnityEngine.Experimental.Rendering).
namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None = 0, A10R10G10B10_XRSRGBPack32 = 1, A10R10G10B10_XRUNormPack32 = 2, A1R5G5B5_UNormPack16 = 3, A2B10G10R10_SIntPack32 = 4, A2B10G10R10_UIntPack32 = 5, A2B10G10R10_UNormPack32 = 6, A2R10G10B10_SIntPack32 = 7, A2R10G10B10_UIntPack32 = 8, A2R10G10B10_UNormPack32 = 9, A2R10G10B10_XRSRGBPack32 = 10, A2R10G10B10_XRUNormPack32 = 11, B10G11R11_UFloatPack32 = 12, B4G4R4A4_UNormPack16 = 13, B5G5R5A1_UNormPack16 = 14, B5G6R5_UNormPack16 = 15, B8G8R8A8_SInt = 16, B8G8R8A8_SNorm = 17, B8G8R8A8_SRGB = 18, B8G8R8A8_UInt = 19, B8G8R8A8_UNorm = 20, B8G8R8_SInt = 21, B8G8R8_SNorm = 22, B8G8R8_SRGB = 23, B8G8R8_UInt = 24, B8G8R8_UNorm = 25, D16_UNorm = 26, E5B9G9R9_UFloatPack32 = 27, R10G10B10_XRSRGBPack32 = 28, R10G10B10_XRUNormPack32 = 29, R16G16B16A16_SFloat = 30, R16G16B16A16_SInt = 31, R16G16B16A16_SNorm = 32, R16G16B16A16_UInt = 33, R16G16B16A16_UNorm = 34, R16G16B16_SFloat = 35, R16G16B16_SInt = 36, R16G16B16_SNorm = 37, R16G16B16_UInt = 38, R16G16B16_UNorm = 39, R16G16_SFloat = 40, R16G16_SInt = 41, R16G16_SNorm = 42, R16G16_UInt = 43, R16G16_UNorm = 44, R16_SFloat = 45, R16_SInt = 46, R16_SNorm = 47, R16_UInt = 48, R16_UNorm = 49, R32G32B32A32_SFloat = 50, R32G32B32A32_SInt = 51, R32G32B32A32_UInt = 52, R32G32B32_SFloat = 53, R32G32B32_SInt = 54, R32G32B32_UInt = 55, R32G32_SFloat = 56, R32G32_SInt = 57, R32G32_UInt = 58, R32_SFloat = 59, R32_SInt = 60, R32_UInt = 61, R4G4B4A4_UNormPack16 = 62, R5G5B5A1_UNormPack16 = 63, R5G6B5_UNormPack16 = 64, R8G8B8A8_SInt = 65, R8G8B8A8_SNorm = 66, R8G8B8A8_SRGB = 67, R8G8B8A8_UInt = 68, R8G8B8A8_UNorm = 69, R8G8B8_SInt = 70, R8G8B8_SNorm = 71, R8G8B8_SRGB = 72, R8G8B8_UInt = 73, R8G8B8_UNorm = 74, R8G8_SInt = 75, R8G8_SNorm = 76, R8G8_SRGB = 77, R8G8_UInt = 78, R8G8_UNorm = 79, R8_SInt = 80, R8_SNorm = 81, R8_SRGB = 82, R8_UInt = 83, R8_UNorm = 84, RGBA_ASTC10X10_SRGB = 85, RGBA_ASTC10X10_UNorm = 86, RGBA_ASTC12X12_SRGB = 87, RGBA_ASTC12X12_UNorm = 88, RGBA_ASTC4X4_SRGB = 89, RGBA_ASTC4X4_UNorm = 90, RGBA_ASTC5X5_SRGB = 91, RGBA_ASTC5X5_UNorm = 92, RGBA_ASTC6X6_SRGB = 93, RGBA_ASTC6X6_UNorm = 94, RGBA_ASTC8X8_SRGB = 95, RGBA_ASTC8X8_UNorm = 96, RGBA_BC7_SRGB = 97, RGBA_BC7_UNorm = 98, RGBA_DXT1_SRGB = 99, RGBA_DXT1_UNorm = 100, RGBA_DXT3_SRGB = 101, RGBA_DXT3_UNorm = 102, RGBA_DXT5_SRGB = 103, RGBA_DXT5_UNorm = 104, RGBA_ETC2_SRGB = 105, RGBA_ETC2_UNorm = 106, RGBA_PVRTC_2Bpp_SRGB = 107, RGBA_PVRTC_2Bpp_UNorm = 108, RGBA_PVRTC_4Bpp_SRGB = 109, RGBA_PVRTC_4Bpp_UNorm = 110, RGB_A1_ETC2_SRGB = 111, RGB_A1_ETC2_UNorm = 112, RGB_BC6H_SFloat = 113, RGB_BC6H_UFloat = 114, RGB_ETC2_SRGB = 115, RGB_ETC2_UNorm = 116, RGB_ETC_UNorm = 117, RGB_PVRTC_2Bpp_SRGB = 118, RGB_PVRTC_2Bpp_UNorm = 119, RGB_PVRTC_4Bpp_SRGB = 120, RGB_PVRTC_4Bpp_UNorm = 121, RG_BC5_SNorm = 122, RG_BC5_UNorm = 123, RG_EAC_SNorm = 124, RG_EAC_UNorm = 125, R_BC4_SNorm = 126, R_BC4_UNorm = 127, R_EAC_SNorm = 128, R_EAC_UNorm = 129 }
    [System.Flags] public enum TextureCreationFlags { None = 0, MipChain = 1, Crunch = 64 }
    public enum DefaultFormat { LDR = 0, HDR = 1 }
    public enum FormatUsage { Sample = 0, Linear = 1, Render = 3, Blend = 4 }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum ReflectionProbeMode { Baked = 0, Realtime = 1, Custom = 2 }
    public enum ReflectionProbeRefreshMode { OnAwake = 0, EveryFrame = 1, ViaScripting = 2 }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce = 0, IndividualFaces = 1, NoTimeSlicing = 2 }
    public enum ReflectionProbeClearFlags { Skybox = 1, SolidColor = 2 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum CullMode { Off = 0, Front = 1, Back = 2 }
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
    public enum GraphicsDeviceType { OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    public enum CameraEvent { BeforeDepthTexture = 0, AfterDepthTexture = 1, BeforeForwardOpaque = 6, AfterForwardOpaque = 7, BeforeImageEffects = 18, AfterImageEffects = 19, AfterEverything = 20 }
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
    public enum OpaqueSortMode { Default = 0, FrontToBack = 1, NoDistanceSort = 2 }
    public struct AsyncGPUReadbackRequest
    {
        public bool done => true;
        public bool hasError => true;
        public int layerCount => 0;
        public int width => 0;
        public int height => 0;
        public void Update() { }
        public void WaitForCompletion() { }
        public Unity.Collections.NativeArray<T> GetData<T>(int layer = 0) where T : struct => new Unity.Collections.NativeArray<T>(0, Unity.Collections.Allocator.None);
    }
    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex = 0, System.Action<AsyncGPUReadbackRequest> callback = null) { var r = new AsyncGPUReadbackRequest(); callback?.Invoke(r); return r; }
        public static AsyncGPUReadbackRequest RequestIntoNativeArray<T>(ref Unity.Collections.NativeArray<T> output, Texture src, int mipIndex = 0, System.Action<AsyncGPUReadbackRequest> callback = null) where T : struct => Request(src, mipIndex, callback);
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex, UnityEngine.TextureFormat dstFormat, System.Action<AsyncGPUReadbackRequest> callback = null) => Request(src, mipIndex, callback);
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex, UnityEngine.Experimental.Rendering.GraphicsFormat dstFormat, System.Action<AsyncGPUReadbackRequest> callback = null) => Request(src, mipIndex, callback);
    }
    public class CommandBuffer : System.IDisposable
    {
        public string name { get; set; }
        public void Clear() { }
        public void Release() { }
        public void Dispose() { }
        public void Blit(Texture source, RenderTexture dest) { }
        public void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
