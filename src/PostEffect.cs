using UnityEngine;

/*
 * Post effect rendering need textures to render onto. These textures are created in
 * RenderTextureManager, and a registration process is required before that.
 * 
 * During the Init time, parameters need to be saved somewhere in order to register to the RenderTextureManager.
 * The parameter saving task is done by PostEffectTextureRequirement.
 * 
 * PostEffectTextureRequirement is a single texture's request and its id.
 * 
 * Keep in mind that each PostEffectTextureRequirement is REQUEST ONLY. when registration is complete, the system
 * will return a RenderTexture for it. Thus, if your effect need multiple textures during multipass rendering,
 * you need to declare ALL the textures requirement in the init stage, and use the result after the RenderTeureManager
 * calls the CreateAllRenderTextures, which loads all the render textures.
 * 
 * To simplify the life of designer, some useful methods will be extracted to PostEffect base class.
 */

public class PostEffectTextureRequirement
{
	//parameters
	internal int               SizeX;
	internal int               SizeY;

	/// <summary>
	/// The pass this texture serves, from 0 up to the effect's GetPassCount() minus one.
	/// </summary>
	internal int               PassIndex;

	internal bool              IsFinal;

	internal RenderTextureFormat EffectTextureFormat;

	/// <summary>
	/// Describes one texture an effect needs. It is only a request, and the RenderTexture for it
	/// exists only after RenderTextureManager.CreateAllRenderTextures runs.
	/// </summary>
	public PostEffectTextureRequirement(int width, int height, int passIndex, bool isFinal, RenderTextureFormat format)
	{
		SizeX = width;
		SizeY = height;
		PassIndex = passIndex;
		IsFinal = isFinal;
		EffectTextureFormat = format;
	}

	internal int Tag()
	{
		// Packs both sizes into one key, width in the upper bits: 1920x1080 gives 1920*4096 + 1080
		// = 7865400. Keys stay distinct only while the height is below 4096.
		return (SizeX << 12) + SizeY;
	}
}

/// <summary>
/// Base class for one full-screen effect. The program calls Init, then Tick every frame, then
/// DoPass for each pass index, then PatchCompose, and finally Destroy.
/// </summary>
public class PostEffect
{
	public enum PipelineResetStatus
	{
		Reset,
		DontReset
	};

    /// <summary>
    /// Starts false, so a new effect is hidden until the program shows it.
    /// </summary>
    bool _visible;

    public PostEffect()
    {
    }

    //Do all your de-ser in this function
    public virtual void Init(PostEffectSettings settings, Camera postProcessManagerCamera, RenderTextureManager renderTextureManager)
	{
	}
	
	//If you altered the graphics state, such as creating temporary objects, be sure to clean them up here.
	public virtual void Destroy()
    {
    }

    public bool IsVisible
    {
        get { return _visible; }
    }

    public virtual void Show()
    {
        _visible = true;
    }

    public virtual void Hide()
    {
        _visible = false;
    }

    //Return number of passes.
    public virtual int GetPassCount()
    {
        // A result of 0 means DoPass is never called. The largest count over all effects sets how
        // many pass rounds the program runs.
        return 0;
    }

    //Adjust your effect parameters before every frame's rendering. Note that any change that will trigger
	//a rendering pipeline change initiated here will not take place until next frame. But the rendering
	//will continue with no issue.
	//
	//Every effect will be Tick() after been Init(), so it is preferrable that your effect is set in a disabled
	//state (for example, your shader param's blend strength is zero) right after the Init() stage. Then by the
	//time every effect has been Init()-ed, no initial rendering will take place. Then your Tick() should start to take
	//effect and ready to render on the next frame.
	//
	//(Suppose the scene camera has two effects A and B. At startup, A::[Init, Tick] --> no rendering because B has
	//not been Initialized yet. At next frame, both A and B's Tick() will be called. So no initial visual mismatch
	//will happen.)
	// 
	//Since some effect might need to reset the pipeline, for example when Tick() figures out that multiple passes
	//is needed now, you need to return Reset.
	public virtual PipelineResetStatus Tick(PostEffectSettings settings)
    {
        // Return Reset to make the program destroy every render texture and Init all effects again
        // at the end of this Update.
        return PipelineResetStatus.DontReset;
    }

    //Do the real task in this function
    public virtual void DoPass(PostEffectSettings settings, RenderTextureWrapper source, RenderTextureWrapper sourceDepth, int passIndex)
	{
	}

    //This function will be called after all DoPass. It will be the last shader that encodes into the final output
    //Just override this style: SomePropertyOnThisMaterial.SetTexture(_otherPostEffectResultTag, thatPostEffectInstance.Render());
    //This function usually paired with an output tag that use to query this effect's final result.
    //Sample: tagged texture reference to source
    public virtual void PatchCompose(PostEffectSettings settings, Material composeMaterial)
    {
    }
}
