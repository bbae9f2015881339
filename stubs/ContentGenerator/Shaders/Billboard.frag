// Placeholder billboard shader (pixel), standing in for the missing compiled effects UI/BillboardEffect
// and UI/HeroBillboardEffect. Samples BillboardTexture and scales it by BBAlpha (the whole colour, as the
// game blends with premultiplied BlendState.AlphaBlend). With AlphaTest on, a texel is kept only if its
// alpha is above 0.5 (AlphaTestGreater) or at most 0.5 (not AlphaTestGreater), so the game's two draws
// (depth-writing, then depth-read) each take one part of the billboard.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

// Registers as EffectWriter lays them out: BBAlpha 0, AlphaTest 1, AlphaTestGreater 2 (bools as 0.0/1.0).
uniform vec4 ps_uniforms_vec4[3];
uniform sampler2D ps_s0;
varying vec4 vTexCoord0;

void main()
{
    vec4 colour = texture2D(ps_s0, vTexCoord0.xy) * ps_uniforms_vec4[0].x;
    if (ps_uniforms_vec4[1].x != 0.0)
    {
        bool above = colour.a > 0.5;
        if (above != (ps_uniforms_vec4[2].x != 0.0))
        {
            discard;
        }
    }
    gl_FragColor = colour;
}
