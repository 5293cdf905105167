// Plain pass-through shaders: the parameters and techniques that GameplayScreen sets and picks.
float bgOffset;
float barShaderFrom;
float barShaderTo;
bool apply;

sampler TextureSampler : register(s0);

float4 PassThrough(float2 texCoord : TEXCOORD0, float4 color : COLOR0) : COLOR0
{
    return tex2D(TextureSampler, texCoord) * color;
}

technique barTechnique
{
    pass Pass0
    {
        PixelShader = compile ps_2_0 PassThrough();
    }
}

technique bgTechinque
{
    pass Pass0
    {
        PixelShader = compile ps_2_0 PassThrough();
    }
}
