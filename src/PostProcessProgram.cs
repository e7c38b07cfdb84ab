/*
 * Builds one PostEffect per settings type in a PostProcessConfiguration and initializes them
 * against a shared RenderTextureManager, which allocates every texture the effects requested once
 * all of them have run Init. Update rebuilds the effects when the configuration changes, ticks
 * each one every frame, keeps its visibility in line with its settings' enabled flag, and
 * re-initializes everything if any Tick asks for a reset. Execute runs the visible effects pass by
 * pass, lets each patch the compose material, then blits the source through it. ExecuteDebug draws
 * each pass's output as a thumbnail, and DestroyResources releases materials, effects and
 * textures.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PostProcessProgram
{
    /// <summary>
    /// ExecuteDebug casts these values to a pass index on the debug material, so Color selects pass
    /// 0 and Alpha pass 1.
    /// </summary>
    public enum DebugOutput
    {
        Nothing = -1,
        Color = 0,
        Alpha
    };

    const string DEBUG_OUTPUT_SHADER = "Helios/Post Effect/Debug Output";

    Camera _postProcessManagerCamera;

    Material _composeMaterial;
    Material _debugMaterial;

    /// <summary>
    /// Largest GetPassCount over all effects. CollectPasses recomputes it, and it bounds the pass
    /// loops in Execute and ExecuteDebug.
    /// </summary>
    int _maxPassCount;

	RenderTextureManager               _renderTextureManager = new RenderTextureManager();

    /// <summary>
    /// Maps each effect type to its index in _postEffectsList. CollectEffects rebuilds both
    /// together, and the list order, taken from GetPostEffectTypes, is the order in which effects
    /// run.
    /// </summary>
    Dictionary<Type, int> _postEffectsMap;
    List<PostEffect> _postEffectsList;

    //In this constructor we know nothing about what will be rendered, so we can only setup internal structure.
    internal PostProcessProgram(Shader composeShader, PostProcessConfiguration config, Camera postProcessManagerCamera)
    {
        _postProcessManagerCamera = postProcessManagerCamera;

        _composeMaterial = new Material(composeShader);
        _composeMaterial.name = GetType() + " Compositor Material";
        _composeMaterial.hideFlags = HideFlags.HideAndDontSave;

        // CollectEffects must come first because CollectPasses walks the effect list. firstTime
        // forces the initial Show or Hide call, so Hide runs even though a new effect already
        // reports not visible.
        CollectEffects(config);
		CollectPasses(config, false, true);
    }

    internal void Update(PostProcessConfiguration config)
    {
        int numPE;

        // Old effects are hidden and destroyed and their textures freed before new instances are
        // made. CollectEffects calls config.Init, which clears SettingsChanged, so this rebuild
        // runs once per change.
        if (config.SettingsChanged)
        {
            numPE = _postEffectsList.Count;
            
			for (int i = 0; i < numPE; i++)
            {
                PostEffect pe = _postEffectsList[i];
                AdjustVisibility(pe, false);
                pe.Destroy();
            }

            //Destroy all effects, we need to remap all effect to new PostProcessConfiguration
            _renderTextureManager.DestroyAllRenderTextures();
            CollectEffects(config);

			CollectPasses(config, false, false);
        }

        // Every effect is ticked before any reset happens, so a single re-init covers all effects
        // that returned Reset in this frame.
        bool resetPipeline = false;
        numPE = _postEffectsList.Count;
        for (int i = 0; i < numPE; i++)
        {
            PostEffect pe = _postEffectsList[i];
            PostEffectSettings pes = config.GetSettings(pe.GetType());
            if (PostEffect.PipelineResetStatus.Reset == pe.Tick(pes))
            {
                resetPipeline = true;
            }
            AdjustVisibility(pe, pes.enabled);
        }

        if (resetPipeline)
        {
			// Textures are freed first because each effect's Init registers its requirements again
			// and CreateAllRenderTextures allocates them anew. destroyFirst makes each effect hide
			// and Destroy before it is re-initialized.
			_renderTextureManager.DestroyAllRenderTextures();
			CollectPasses(config, true, false);
        }
    }

    /// <summary>
    /// Calls Show or Hide only when the effect's state differs from the request, or always when
    /// force is set. For example, a visible effect with show true and force false is left alone.
    /// </summary>
    static void AdjustVisibility(PostEffect effect, bool show, bool force = false)
    {
        if (show)
        {
            if (force || !effect.IsVisible)
            {
                effect.Show();
            }
        }
        else
        {
            if (force || effect.IsVisible)
            {
                effect.Hide();
            }
        }
    }

    private void CollectEffects(PostProcessConfiguration config)
    {
        config.Init();

        _postEffectsMap = new Dictionary<Type, int>();
        _postEffectsList = new List<PostEffect>();

        foreach (var type in config.GetPostEffectTypes())
        {
            _postEffectsMap.Add(type, _postEffectsList.Count);

            _postEffectsList.Add(Activator.CreateInstance(type, true) as PostEffect);
        }
    }

    private void CollectPasses(PostProcessConfiguration config, bool destroyFirst, bool firstTime)
    {
        _maxPassCount = 0;
        int numPE = _postEffectsList.Count;
        for (int i = 0; i < numPE; i++)
        {
            PostEffect pe = _postEffectsList[i];
            PostEffectSettings pes = config.GetSettings(pe.GetType());

            if (destroyFirst)
            {
                AdjustVisibility(pe, false);
                pe.Destroy();

            }

            pe.Init(pes,_postProcessManagerCamera, _renderTextureManager);

            if (_maxPassCount < pe.GetPassCount())
            {
                _maxPassCount = pe.GetPassCount();
            }

            AdjustVisibility(pe, pes.enabled, firstTime);
        }

        // Runs only after every effect's Init, since Init is where texture requirements are
        // declared.
        _renderTextureManager.CreateAllRenderTextures();
    }

    /// <summary>
    /// Setting enabled keeps the effect shown on the next Update, which syncs visibility to that
    /// flag. Types with no effect are ignored.
    /// </summary>
    internal void PlayEffect(PostProcessConfiguration config, Type effectType)
    {
        int id;
        if (_postEffectsMap.TryGetValue(effectType, out id))
        {
            config.GetSettings(effectType).enabled = true;
            _postEffectsList[id].Show();
        }
    }

    internal void StopEffect(PostProcessConfiguration config, Type effectType)
    {
        int id;
        if (_postEffectsMap.TryGetValue(effectType, out id))
        {
            _postEffectsList[id].Hide();
            config.GetSettings(effectType).enabled = false;
        }
    }

    //the destination texture may or may not a null pointer
    internal void Execute(PostProcessConfiguration config, RenderTextureWrapper source, RenderTextureWrapper sourceDepth, RenderTextureWrapper destination)
	{
        int numPE = _postEffectsList.Count;

		// Passes run in pass-major order. If A has 2 passes and B has 1, the order is A0, B0, A1,
		// because effects with fewer passes are skipped at higher indices.
		for (int j = 0; j < _maxPassCount; j++)
		{
            for (int i = 0; i < numPE; i++)
            {
                PostEffect pe = _postEffectsList[i];

                if (pe.IsVisible)
                {
                    if (j < pe.GetPassCount())
                    {
                        pe.DoPass(config.GetSettings(pe.GetType()), source, sourceDepth, j);
                    }
                }
            }
		}

        //final stage of compound effects since no depth is needed now
        for (int i = 0; i < numPE; i++)
        {
            PostEffect pe = _postEffectsList[i];

            if (pe.IsVisible)
            {
                pe.PatchCompose(config.GetSettings(pe.GetType()), _composeMaterial);
            }
        }

        // Every visible effect has patched _composeMaterial by now, so its pass 0 combines their
        // results with the source.
        RenderTextureManager.Blit(source, destination, _composeMaterial, 0);
    }

    internal void ExecuteDebug(PostProcessConfiguration config, RenderTextureWrapper source, RenderTextureWrapper sourceDepth, RenderTextureWrapper destination, DebugOutput debugOutput)
    {
        if (null == _debugMaterial)
        {
            _debugMaterial = new Material(Shader.Find(DEBUG_OUTPUT_SHADER));
            _debugMaterial.name = GetType() + " Debug Material";
            _debugMaterial.hideFlags = HideFlags.HideAndDontSave;
        }

        // The destination is cleared and filled with the source, then every uber texture is
        // cleared to black before the passes run.
        destination.SetAsDestination();

        GL.Clear(true, true, Color.black);

        RenderTextureManager.Blit(source, destination, _debugMaterial, 0);

        int screenWidth = destination.Width();
        int screenHeight = destination.Height();

        Rect rect = new Rect(0.0f, 0.0f, screenWidth, screenHeight);

        List<UberRenderTexture> uberTextures = _renderTextureManager._uberTextures;
        if (uberTextures.Count > 0)
        {
            float maxWidth = 0;
            int numUt;
            for (numUt = 0; numUt < uberTextures.Count; numUt++)
            {
                RenderTexture rt = uberTextures[numUt].renderTexture;
                RenderTexture.active = rt;
                GL.Viewport(new Rect(0.0f, 0.0f, rt.width, rt.height));
                GL.Clear(true, true, Color.black);

                if (maxWidth < rt.width)
                {
                    maxWidth = rt.width;
                }
            }


            // Integer division, then a 2-pixel gap. For example, width 1920 with 3 passes gives
            // 638 per thumbnail, and 570 advances by 640.
            float horzStep = screenWidth / _maxPassCount - 2;

            int numPE = _postEffectsList.Count;

            for (int passIdx = 0; passIdx < _maxPassCount; passIdx++)
            {
                // Each thumbnail for pass p samples uber texture p % 2, so the passes alternate
                // between the first two textures.
                RenderTexture zoomedRenderedTexture = uberTextures[passIdx % 2].renderTexture;

                int j;
                for (j = 0; j < numPE; j++)
                {
                    PostEffect pe = _postEffectsList[j];

                    if (pe.IsVisible)
                    {
                        pe.DoPass(config.GetSettings(pe.GetType()), source, sourceDepth, passIdx);
                    }
                }

                destination.SetAsDestination();

                float aspect = (float)zoomedRenderedTexture.height / (float)zoomedRenderedTexture.width;

                // Thumbnail width is scaled against the widest uber texture, and height keeps the
                // texture's aspect. For example, a 512-wide texture with maxWidth 1024 and
                // horzStep 638 gives a width of 319.
                rect.width = (zoomedRenderedTexture.width * horzStep) / maxWidth;
                rect.height = rect.width * aspect;
                GL.Viewport(rect);

                _debugMaterial.SetTexture("_MainTex", zoomedRenderedTexture);
                _debugMaterial.SetPass((int)debugOutput);

                RenderTextureManager.DrawScreenQuad();

                rect.x += horzStep + 2;
            }
        }
    }

    /// <summary>
    /// Hide is called on every effect regardless of its state, before Destroy. The render textures
    /// are freed last.
    /// </summary>
    internal void DestroyResources()
    {
        if (null != _composeMaterial)
        {
            UnityEngine.Object.DestroyImmediate(_composeMaterial);
            _composeMaterial = null;
        }
        
        if (null != _debugMaterial)
        {
            UnityEngine.Object.DestroyImmediate(_debugMaterial);
            _debugMaterial = null;
        }

        //destroy all effects, since future usage might only need part of the configuration
        int numPE = _postEffectsList.Count;
        for (int i = 0; i < numPE; i++)
        {
            PostEffect pe = _postEffectsList[i];
            pe.Hide();
            pe.Destroy();
        }

		_renderTextureManager.DestroyAllRenderTextures();
    }
}
