namespace VRAvatarDevelop.Wolf3D
{
    /// <summary>
    /// Texture maps of the Wolf3D avatar materials that are combined
    /// </summary>
    public enum TextureType
    {
        AlbedoMap,
        NormalMap,
        SpecularMap,
        /// <summary>
        /// SkinMask has no case of its own in RunShader and takes the 512 default.
        /// </summary>
        SkinMask,
        AdditionalMask,
    }
}
