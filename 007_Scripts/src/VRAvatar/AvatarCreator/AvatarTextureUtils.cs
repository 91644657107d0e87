using UnityEngine;

namespace VRAvatar.AvatarCreator
{
	/// <summary>
	/// All sources must be CPU readable for GetPixels. Results are RGB24 with mipmaps, so any alpha
	/// computed per pixel is dropped.
	/// </summary>
	public static class AvatarTextureUtils
	{
		/// <summary>The beard texture sample scale on x direction.</summary>
		private static readonly float BeardTextureSampleScaleX = 1.0f;

		/// <summary>The beard texture sample scale on y direction.</summary>
		private static readonly float BeardTextureSampleScaleY = 2.0f;

		/// <summary>The beard texture sample offset on x direction.</summary>
		private static readonly float BeardTextureSampleOffsetX = 0.0f;

		/// <summary>The beard texture sample offset on y direction.</summary>
		private static readonly float BeardTextureSampleOffsetY = -0.645f;

		/// <summary>The eyebrow texture sample scale on x direction.</summary>
		private static readonly float EyebrowTextureSampleScaleX = 7.6f;

		/// <summary>The eyebrow texture sample scale on y direction.</summary>
		private static readonly float EyebrowTextureSampleScaleY = 7.6f;

		/// <summary>The eyebrow texture sample offset on x direction.</summary>
		private static readonly float EyebrowTextureSampleOffsetX = -2.56f;

		/// <summary>The eyebrow texture sample offset on y direction.</summary>
		private static readonly float EyebrowTextureSampleOffsetY = -4.98f;

		/// <summary>The eyebrow texture sample offset on x direction for left eyebrow.</summary>
		private static readonly float EyebrowTextureSampleLeftBrowOffsetX = 2.48f;

		/// <summary>The makeup texture scale on x direction.</summary>
		private static readonly float MakeupTextureSampleScaleX = 7.6f;

		/// <summary>The makeup texture scale on y direction.</summary>
		private static readonly float MakeupTextureSampleScaleY = 7.6f;

		/// <summary>The makeup texture offset on x direction.</summary>
		private static readonly float MakeupTextureSampleOffsetX = -2.44f;

		/// <summary>The makeup texture offset on y direction.</summary>
		private static readonly float MakeupTextureSampleOffsetY = -4.735f;

		/// <summary>The makeup texture offset on x direction for left eyebrow.</summary>
		private static readonly float MakeupTextureSampleLeftBrowOffsetX = 2.72f;

		/// <summary>
		/// Get the colored eyeball texture.
		/// </summary>
		/// <param name="srcEyeballTexture">Source eyeball texture.</param>
		/// <param name="colorMaskTexture">Color mask texture.</param>
		/// <param name="targetColor">Target highlight color.</param>
		/// <returns>Colored texture.</returns>
		public static Texture2D GenerateEyeBallTexture(Texture2D srcEyeballTexture, Texture2D colorMaskTexture,
			Color targetColor)
		{
			// Both textures must be non-null. The mask is sampled nearest by proportion, so it may
			// differ in size from the source.
			Texture2D coloredTexture =
				new Texture2D(srcEyeballTexture.width, srcEyeballTexture.height, TextureFormat.RGB24, true);
			Color[] albedoTexPixels = srcEyeballTexture.GetPixels();
			Color[] colorMaskTexPixets = colorMaskTexture.GetPixels();
			Color[] destTexPixels = new Color[srcEyeballTexture.width * srcEyeballTexture.height];
			for (int y = 0; y < srcEyeballTexture.height; y++)
			{
				// y / height * maskHeight stays below maskHeight: source 512 and mask 256 map y =
				// 511 to 255.5, truncated to 255.
				int yIdxColor = (int)(y / (float)srcEyeballTexture.height * colorMaskTexture.height);
				for (int x = 0; x < srcEyeballTexture.width; x++)
				{
					int xIdxColor = (int)(x / (float)srcEyeballTexture.width * colorMaskTexture.width);

					Color albedoColor = albedoTexPixels[srcEyeballTexture.width * y + x];
					Color colorMask = colorMaskTexPixets[colorMaskTexture.width * yIdxColor + xIdxColor];
					// Mask red 1 gives albedo * targetColor, 0 keeps the albedo, and 0.5 gives
					// albedo * (half target + half white).
					destTexPixels[srcEyeballTexture.width * y + x] =
						albedoColor * (colorMask.r * targetColor + (1.0f - colorMask.r) * Color.white);
				}
			}

			coloredTexture.SetPixels(destTexPixels);
			coloredTexture.Apply();
			return coloredTexture;
		}

		/// <summary>
		/// Get the colored face texture.
		/// </summary>
		/// <returns>The face texture.</returns>
		public static Texture2D GenerateFaceTexture(Texture2D srcFaceTexture, Color skinColor,
			Texture2D beardTexture, Color beardColor, Texture2D eyebrowTexture, Color eyebrowColor, Texture2D makeupTexture, Color makeupColor,
			Texture2D lipsTexture, Color lipsColor, Color hairColor)
		{
			// srcFaceTexture must be non-null; each overlay texture may be null to skip that
			// layer. Layers are applied in order: skin tint, beard, eyebrows, makeup, lips, each
			// over the previous result.
			Texture2D coloredTexture =
				new Texture2D(srcFaceTexture.width, srcFaceTexture.height, TextureFormat.RGB24, true);
			int xIdxCoverBeard = 0;
			int yIdxCoverBeard = 0;
			int xIdxCoverEyebrowL = 0;
			int xIdxCoverEyebrowR = 0;
			int yIdxCoverEyebrow = 0;
			int xIdxCoverMakeupL = 0;
			int xIdxCoverMakeupR = 0;
			int yIdxCoverMakeup = 0;
			int yIdxLips = 0;
			int xIdxLips = 0;
			Color[] faceTexPixels = srcFaceTexture.GetPixels();
			Color[] coverBeardTexPixels = beardTexture == null ? null : beardTexture.GetPixels();
			Color[] coverEyebrowTexPixels = eyebrowTexture == null ? null : eyebrowTexture.GetPixels();
			Color[] coverMakeupTexPixels = makeupTexture == null ? null : makeupTexture.GetPixels();
			Color[] lipsTexPixels = lipsTexture == null ? null : lipsTexture.GetPixels();
			Color[] destTexPixels = new Color[srcFaceTexture.width * srcFaceTexture.height];
			for (int y = 0; y < srcFaceTexture.height; y++)
			{
				if (beardTexture != null)
				{
					// The beard sample is v * 2 - 0.645, so the beard texture spans face v 0.3225
					// to 0.8225 over the full width. Outside that range the index falls out of
					// bounds and the beard is skipped.
					yIdxCoverBeard = (int)((y / (float)srcFaceTexture.height * BeardTextureSampleScaleY + BeardTextureSampleOffsetY) *
						beardTexture.height);
				}

				if (eyebrowTexture != null)
				{
					// The eyebrow sample is v * 7.6 - 4.98, so the eyebrow texture spans face v
					// 0.655 to 0.787.
					yIdxCoverEyebrow =
						(int)((y / (float)srcFaceTexture.height * EyebrowTextureSampleScaleY + EyebrowTextureSampleOffsetY) *
							eyebrowTexture.height);
				}

				if (makeupTexture != null)
				{
					// The makeup sample is v * 7.6 - 4.735, so the makeup texture spans face v
					// 0.623 to 0.755.
					yIdxCoverMakeup =
						(int)((y / (float)srcFaceTexture.height * MakeupTextureSampleScaleY + MakeupTextureSampleOffsetY) *
							makeupTexture.height);
				}

				if (lipsTexture != null)
				{
					// The lips texture is stretched over the whole face, with no scale or offset.
					yIdxLips = (int)(y / (float)srcFaceTexture.height * lipsTexture.height);
				}

				for (int x = 0; x < srcFaceTexture.width; x++)
				{
					if (beardTexture != null)
					{
						xIdxCoverBeard = (int)((x / (float)srcFaceTexture.width * BeardTextureSampleScaleX + BeardTextureSampleOffsetX) *
							beardTexture.width);
					}

					if (eyebrowTexture != null)
					{
						// Mirrored sample 2.48 - (u * 7.6 - 2.56), which is in range for u 0.532
						// to 0.663. The unmirrored one covers u 0.337 to 0.468, the same window
						// reflected about u = 0.5.
						xIdxCoverEyebrowR =
							(int)((EyebrowTextureSampleLeftBrowOffsetX - (x / (float)srcFaceTexture.width * EyebrowTextureSampleScaleX + EyebrowTextureSampleOffsetX)) *
								eyebrowTexture.width);
					}

					if (eyebrowTexture != null)
					{
						xIdxCoverEyebrowL =
							(int)((x / (float)srcFaceTexture.width * EyebrowTextureSampleScaleX + EyebrowTextureSampleOffsetX) *
								eyebrowTexture.width);
					}

					if (makeupTexture != null)
					{
						// Mirrored like the eyebrows: the makeup windows are u 0.547 to 0.679 and
						// u 0.321 to 0.453.
						xIdxCoverMakeupR =
							(int)((MakeupTextureSampleLeftBrowOffsetX - (x / (float)srcFaceTexture.width * MakeupTextureSampleScaleX + MakeupTextureSampleOffsetX)) *
								makeupTexture.width);
					}

					if (makeupTexture != null)
					{
						xIdxCoverMakeupL =
							(int)((x / (float)srcFaceTexture.width * MakeupTextureSampleScaleX + MakeupTextureSampleOffsetX) *
								makeupTexture.width);
					}

					if (lipsTexture != null)
					{
						xIdxLips = (int)(x / (float)srcFaceTexture.width * lipsTexture.width);
					}

					Color facialColor = faceTexPixels[srcFaceTexture.width * y + x];
					facialColor *= skinColor;
					// The cast truncates toward zero, so a coordinate just below 0 (within one
					// texel) still reads index 0 instead of being skipped.
					if (beardTexture != null && 0 <= xIdxCoverBeard && xIdxCoverBeard < beardTexture.width &&
						0 <= yIdxCoverBeard && yIdxCoverBeard < beardTexture.height)
					{
						// Read pixel value of beard texture
						float beardCoverage = coverBeardTexPixels[beardTexture.width * yIdxCoverBeard + xIdxCoverBeard].r;
						// Draw beard on face
						facialColor = facialColor * (1.0f - beardCoverage) + beardColor * beardCoverage;
					}
		
					if (eyebrowTexture != null)
					{
						// Read pixel value of eyebrow texture
						Color cL = Color.black;
						Color cR = Color.black;
						if (0 <= xIdxCoverEyebrowL && xIdxCoverEyebrowL < eyebrowTexture.width && 0 <= yIdxCoverEyebrow &&
							yIdxCoverEyebrow < eyebrowTexture.height)
						{
							cL = coverEyebrowTexPixels[eyebrowTexture.width * yIdxCoverEyebrow + xIdxCoverEyebrowL];
						}

						if (0 <= xIdxCoverEyebrowR && xIdxCoverEyebrowR < eyebrowTexture.width && 0 <= yIdxCoverEyebrow &&
						    yIdxCoverEyebrow < eyebrowTexture.height)
						{
							cR = coverEyebrowTexPixels[eyebrowTexture.width * yIdxCoverEyebrow + xIdxCoverEyebrowR];
						}

						// The left and right windows don't overlap, so at most one of cL and cR is
						// read at a given x and the coverage is that sample's red value.
						float eyebrowCoverage = cL.r + cR.r;
						// Draw eyebrow on face
						facialColor = facialColor * (1.0f - eyebrowCoverage) + eyebrowColor * eyebrowCoverage;
					}
		
					if (makeupTexture != null)
					{
						// Read pixel value of makeup texture
						Color cL = Color.black;
						Color cR = Color.black;
						if (0 <= xIdxCoverMakeupL && xIdxCoverMakeupL < makeupTexture.width && 0 <= yIdxCoverMakeup &&
						    yIdxCoverMakeup < makeupTexture.height)
						{
							cL = coverMakeupTexPixels[makeupTexture.width * yIdxCoverMakeup + xIdxCoverMakeupL];
						}

						if (0 <= xIdxCoverMakeupR && xIdxCoverMakeupR < makeupTexture.width && 0 <= yIdxCoverMakeup &&
						    yIdxCoverMakeup < makeupTexture.height)
						{
							cR = coverMakeupTexPixels[makeupTexture.width * yIdxCoverMakeup + xIdxCoverMakeupR];
						}

						float makeupCoverage = cL.r + cR.r;
						// Draw makeup on face
						facialColor = facialColor * (1.0f - makeupCoverage) + makeupColor * makeupCoverage;
					}
		
					if (lipsTexture != null && 0 <= xIdxLips && xIdxLips < lipsTexture.width && 0 <= yIdxLips &&
					    yIdxLips < lipsTexture.height)
					{
						Color lipsPixel = lipsTexPixels[lipsTexture.width * yIdxLips + xIdxLips];
						float colorRate = lipsPixel.r;
						float hairRate = lipsPixel.g;
						// Red tints the face toward lipsColor. Green blends toward hairColor,
						// scaled by its alpha: green 1 with alpha 0.5 gives half face, half hair
						// color.
						facialColor = (lipsColor * colorRate + Color.white * (1.0f - colorRate)) *
						              facialColor * (1.0f - hairRate * hairColor.a) + hairColor * hairRate * hairColor.a;					
					}
		
					destTexPixels[srcFaceTexture.width * y + x] = facialColor;
				}
			}

			coloredTexture.SetPixels(destTexPixels);
			coloredTexture.Apply();
			return coloredTexture;
		}

		/// <summary>
		/// Generate body part texture
		/// </summary>
		/// <param name="srcAlbedoMap">source albedo map</param>
		/// <param name="skinMask">skin mask texture (white pixel is skin)</param>
		/// <param name="colorMask">color mask texture (black pixel means no color)</param>
		/// <param name="patternMap">pattern texture</param>
		/// <param name="skinColor">skin color</param>
		/// <param name="partColor">part color</param>
		/// <returns>albedo map with part &amp; skin color</returns>
		public static Texture2D GenerateBodyPartTexture(Texture2D srcAlbedoMap, Texture2D skinMask,
			Texture2D colorMask, Texture2D patternMap, Color skinColor, Color partColor)
		{
			// Only the albedo map is required; each null mask skips its step.
			if (srcAlbedoMap == null)
			{
				Debug.LogError("[AvatarTextureUtils::GenerateBodyPartTexture] Source albedo map is null. Return null.");
				return null;
			}

			Texture2D coloredTexture =
				new Texture2D(srcAlbedoMap.width, srcAlbedoMap.height, TextureFormat.RGB24, true);

			int xIdxSkin = 0;
			int yIdxSkin = 0;
			int xIdxColor = 0;
			int yIdxColor = 0;
			int xIdxPattern = 0;
			int yIdxPattern = 0;

			// The pattern repeats 10 times along each axis. With a 1024 source and a 64 pattern, x
			// = 512 gives 0.5 * 10 * 64 = 320, and 320 % 64 = 0.
			float numPatternLight = 10.0f;

			Color[] albedoTexPixels = srcAlbedoMap.GetPixels();
			Color[] skinColorTexPixels = skinMask == null ? null : skinMask.GetPixels();
			Color[] colorMaskTexPixels = colorMask == null ? null : colorMask.GetPixels();
			Color[] patternTexPixels = patternMap == null ? null : patternMap.GetPixels();
			Color[] destTexPixels = new Color[srcAlbedoMap.width * srcAlbedoMap.height];

			for (int y = 0; y < srcAlbedoMap.height; y++)
			{
				if (skinMask != null)
				{
					yIdxSkin = (int)(y / (float)srcAlbedoMap.height * skinMask.height);
				}

				if (colorMask != null)
				{
					yIdxColor = (int)(y / (float)srcAlbedoMap.height * colorMask.height);
				}

				if (patternMap != null)
				{
					yIdxPattern = (int)(y / (float)srcAlbedoMap.height * numPatternLight * patternMap.height);
				}

				for (int x = 0; x < srcAlbedoMap.width; x++)
				{
					if (skinMask != null)
					{
						xIdxSkin = (int)(x / (float)srcAlbedoMap.width * skinMask.width);
					}

					if (colorMask != null)
					{
						xIdxColor = (int)(x / (float)srcAlbedoMap.width * colorMask.width);
					}

					if (patternMap != null)
					{
						xIdxPattern = (int)(x / (float)srcAlbedoMap.width * numPatternLight * patternMap.width);
					}

					Color originalPixel = albedoTexPixels[srcAlbedoMap.width * y + x];

					// Color of skin
					if (skinMask != null)
					{
						// skin mask's pixel at (xIdxSkin,yIdxSkin) is white for skining
						float skinRate = skinColorTexPixels[skinMask.width * yIdxSkin + xIdxSkin].r;
						// Masks are read from the red channel only: 1 multiplies by skinColor and
						// 0 leaves the pixel unchanged.
						Color skinPixel = Color.white * (1f - skinRate) + skinColor * skinRate;
						originalPixel *= skinPixel;
					}
		
					// Color of body part without pattern
					if (colorMask != null && patternMap == null)
					{
						// color mask's pixel at (xIdxColor,yIdxColor) represents color mask
						float colorRate = colorMaskTexPixels[colorMask.width * yIdxColor + xIdxColor].r;
						Color coloredPixel = Color.white * (1f - colorRate) + partColor * colorRate;
						originalPixel *= coloredPixel;
					}
		
					// Color of body part with pattern
					if (colorMask != null && patternMap != null)
					{
						float colorRate = colorMaskTexPixels[colorMask.width * yIdxColor + xIdxColor].r;
						// The wrap gives the tiling; the unwrapped index would run up to ten times
						// past the pattern size.
						xIdxPattern %= patternMap.width;
						yIdxPattern %= patternMap.height;
						Color patternPixel = patternTexPixels[patternMap.width * yIdxPattern + xIdxPattern];
						Color coloredPixel = Color.white * (1f - colorRate) + patternPixel * colorRate;
						originalPixel *= coloredPixel;
					}
		
					destTexPixels[srcAlbedoMap.width * y + x] = originalPixel;
				}
			}

			coloredTexture.SetPixels(destTexPixels);
			coloredTexture.Apply();
			return coloredTexture;
		}
	}
}
