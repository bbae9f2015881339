// Placeholder billboard shader (vertex), standing in for the missing compiled effect UI/BillboardEffect.
// Each of the 4 vertices holds the billboard centre; TEXCOORD0.z is the corner index, which pushes it
// along Right/Up by Size: 0 top-left, 1 bottom-left, 2 bottom-right, 3 top-right.
#ifdef GL_ES
precision highp float;
precision mediump int;
#endif

// Registers as EffectWriter lays them out: ViewMatrix 0-3, ProjectionMatrix 4-7, Size 8, Up 9, Right 10.
// A matrix register holds one column of the XNA matrix, so row vector * mat4(registers) = XNA's v * M.
uniform vec4 vs_uniforms_vec4[11];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
varying vec4 vTexCoord0;

void main()
{
    mat4 view = mat4(vs_uniforms_vec4[0], vs_uniforms_vec4[1], vs_uniforms_vec4[2], vs_uniforms_vec4[3]);
    mat4 projection = mat4(vs_uniforms_vec4[4], vs_uniforms_vec4[5], vs_uniforms_vec4[6], vs_uniforms_vec4[7]);
    vec2 size = vs_uniforms_vec4[8].xy;
    vec3 up = vs_uniforms_vec4[9].xyz;
    vec3 right = vs_uniforms_vec4[10].xyz;

    float corner = vs_v1.z;
    float sx = corner > 1.5 ? 1.0 : -1.0;
    float sy = (corner < 0.5 || corner > 2.5) ? 1.0 : -1.0;
    vec3 world = vs_v0.xyz + right * (sx * size.x) + up * (sy * size.y);

    gl_Position = vec4(world, 1.0) * view * projection;
    vTexCoord0 = vec4(vs_v1.xy, 0.0, 0.0);

    // MonoGame's fix-up from Direct3D clip space (flip when drawing to a render target, z from 0..w).
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
