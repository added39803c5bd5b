namespace MinoLix
{
    /// <summary>
    /// The V-Ray settings of the next render task: the camera type the render panel chose, the
    /// custom picture size, and the renderer's fine settings the settings page edits by property
    /// name (SceneCollectorData copies them into the VRAY scene). Starts at the high preset.
    /// </summary>
    public class VrayRenderSetting : Sington<VrayRenderSetting>
    {
        public ECameraType CameraType { get; set; }
        public int PixelsWidth { get; set; }
        public int PixelsHeight { get; set; }

        public float ColorMappingBrightMult { get; set; }
        public float ColorMappingDarkMult { get; set; }
        public float ColorMappingGamma { get; set; }
        public int ColorMappingType { get; set; }
        public float DmcEarlyTerminationAmount { get; set; }
        public float DmcEarlyTerminationThreshold { get; set; }
        public float DmcSubdivsMult { get; set; }
        public int DmcMinSamples { get; set; }
        public bool DmcTimeDependent { get; set; }
        public int FilterKernel { get; set; }
        public bool FilterOn { get; set; }
        public float FilterSize { get; set; }
        public float FilterParamA { get; set; }
        public float FilterParamB { get; set; }
        public float FilterParamC { get; set; }
        public float GIAoAmount { get; set; }
        public bool GIAoOn { get; set; }
        public float GIAoRadius { get; set; }
        public int GIAoSubdivs { get; set; }
        public int IrradmapInterpSamples { get; set; }
        public int IrradmapPreset { get; set; }
        public int IrradmapMinRate { get; set; }
        public int IrradmapMaxRate { get; set; }
        public int IrradmapSubdivs { get; set; }
        public int ImageSamplerShadingRate { get; set; }
        public int ImageSamplerType { get; set; }
        public float LightcacheSampleSize { get; set; }
        public int LightcacheSubdivs { get; set; }

        public VrayRenderSetting()
        {
            CameraType = ECameraType.Roam;
            PixelsWidth = 1920;
            PixelsHeight = 1080;
            HighVrayRenderSetting();
        }

        /// <summary>
        /// The high-quality preset (also the settings page's Default); the camera type and the
        /// custom size are kept.
        /// </summary>
        public void HighVrayRenderSetting()
        {
            SetCommon();
            DmcEarlyTerminationThreshold = 0.005f;
            DmcSubdivsMult = 1f;
            DmcMinSamples = 16;
            IrradmapPreset = 3;
            IrradmapMinRate = -3;
            IrradmapMaxRate = 0;
            IrradmapSubdivs = 50;
            IrradmapInterpSamples = 20;
            LightcacheSubdivs = 1000;
            LightcacheSampleSize = 0.02f;
            ImageSamplerShadingRate = 6;
            GIAoSubdivs = 8;
        }

        /// <summary>
        /// The fast low-quality preset; the camera type and the custom size are kept.
        /// </summary>
        public void LowVrayRenderSetting()
        {
            SetCommon();
            DmcEarlyTerminationThreshold = 0.02f;
            DmcSubdivsMult = 0.5f;
            DmcMinSamples = 8;
            IrradmapPreset = 1;
            IrradmapMinRate = -4;
            IrradmapMaxRate = -2;
            IrradmapSubdivs = 30;
            IrradmapInterpSamples = 10;
            LightcacheSubdivs = 500;
            LightcacheSampleSize = 0.04f;
            ImageSamplerShadingRate = 2;
            GIAoSubdivs = 4;
        }

        private void SetCommon()
        {
            ColorMappingType = 6;
            ColorMappingBrightMult = 1f;
            ColorMappingDarkMult = 1f;
            ColorMappingGamma = 2.2f;
            DmcEarlyTerminationAmount = 0.85f;
            DmcTimeDependent = true;
            FilterOn = true;
            FilterKernel = 0;
            FilterSize = 1.5f;
            FilterParamA = 1f;
            FilterParamB = 0.333f;
            FilterParamC = 0.333f;
            GIAoOn = false;
            GIAoAmount = 0.8f;
            GIAoRadius = 10f;
            ImageSamplerType = 1;
        }
    }
}
