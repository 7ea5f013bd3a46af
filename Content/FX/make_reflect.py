# Makes reflect.xnb: a placeholder MonoGame (DesktopGL/OpenGL) effect that draws the texture unchanged.
import os
import struct
import zlib

# Pixel shader only; the vertex shader stays SpriteBatch's own, whose texture coordinate varying is vTexCoord0.
# The vertex colour (vFrontColor) is ignored on purpose: Game1 draws with a black tint.
GLSL = """#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;
varying vec4 vTexCoord0;

void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy);
}
"""


def s(text):  # .NET BinaryWriter string: 7-bit encoded length, then UTF-8 bytes
    data = text.encode("utf-8")
    n, out = len(data), b""
    while n >= 0x80:
        out += bytes([(n & 0x7F) | 0x80])
        n >>= 7
    return out + bytes([n]) + data


i32 = lambda v: struct.pack("<i", v)
u8 = lambda v: struct.pack("<B", v)

# Effect body as read by Effect.ReadEffect (MGFX version 10).
body = i32(0)  # constant buffers: none (angle and edge are not used by the shader)
body += i32(1)  # shaders
code = GLSL.encode("ascii")
body += u8(0) + i32(len(code)) + code  # pixel shader
body += u8(1)  # samplers: Sampler2D, texture slot 0, sampler slot 0, no state, uniform ps_s0, parameter 2
body += u8(0) + u8(0) + u8(0) + u8(0) + s("ps_s0") + u8(2)
body += u8(0) + u8(0)  # constant buffer indices, vertex attributes

body += i32(3)  # parameters: class, type, name, semantic, annotations, rows, columns, members, elements, data
for name in ("angle", "edge"):  # Scalar Single, initial value 0
    body += u8(0) + u8(3) + s(name) + s("") + i32(0) + u8(1) + u8(1) + i32(0) + i32(0) + struct.pack("<f", 0.0)
body += u8(3) + u8(7) + s("Texture") + s("") + i32(0) + u8(0) + u8(0) + i32(0) + i32(0)  # Object Texture2D

body += i32(1) + s("Reflect") + i32(0)  # one technique, no annotations
body += i32(1) + s("P0") + i32(0)  # one pass, no annotations
body += i32(-1) + i32(0)  # no vertex shader, pixel shader 0
body += u8(0) + u8(0) + u8(0)  # no blend, depth-stencil or rasterizer state

MGFX = b"MGFX"
key = struct.unpack("<i", struct.pack("<I", zlib.crc32(body)))[0]  # effect cache key
mgfx = MGFX + u8(10) + u8(0) + i32(key) + body + MGFX  # version 10, profile 0 = OpenGL

# XNB (version 5, DesktopGL 'd', uncompressed): one type reader, no shared resources, object of reader 1.
payload = u8(1) + s("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework") + i32(0)
payload += u8(0) + u8(1) + i32(len(mgfx)) + mgfx
xnb = b"XNBd" + u8(5) + u8(0)
xnb += i32(len(xnb) + 4 + len(payload)) + payload

with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "reflect.xnb"), "wb") as f:
    f.write(xnb)
