# Writes the flat-colour placeholder textures named by PALETAS/*.JPPAL and the four silent music cues as XNB files.
import colorsys
import os
import struct

ROOT = os.path.dirname(os.path.abspath(__file__))
PALETAS = os.path.join(ROOT, '..', 'PALETAS')


def xnb(reader, payload):
    """An uncompressed DesktopGL XNB (version 5) holding one object read by `reader`."""
    name = reader.encode('utf-8')
    body = bytes([1, len(name)]) + name + struct.pack('<i', 0) + bytes([0, 1]) + payload
    return b'XNBd' + bytes([5, 0]) + struct.pack('<i', 10 + len(body)) + body


def write(path, data):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)


def palette_images(path):
    """Image name -> (width, height) covering every source rectangle the palette cuts from it,
    read the way PaletaDeSpritesClass.CargarPaletaDeSprites reads it."""
    images, state, sprite = {}, None, {}
    for line in open(path, encoding='utf-8-sig').read().splitlines():
        if line in ('#LISTA_DE_CATEGORIAS', '#LISTA_DE_IMAGENES', '#LISTA_DE_SPRITES', '#LISTA_DE_ANIMACIONES'):
            state = line
        parts = line.split('=')
        key = parts[0].strip().lower()
        value = parts[1].strip().upper() if len(parts) > 1 else ''
        if state == '#LISTA_DE_IMAGENES' and key == 'nombre':
            images.setdefault(value, (1, 1))
        elif state == '#LISTA_DE_SPRITES':
            if key in ('nombredeimagen', 'sourcex', 'sourcey', 'sourcewidth', 'sourceheight'):
                sprite[key] = value
            elif key == 'add':
                img = sprite.get('nombredeimagen', '')
                if img in images:
                    w = int(sprite.get('sourcex', 0)) + int(sprite.get('sourcewidth', 0))
                    h = int(sprite.get('sourcey', 0)) + int(sprite.get('sourceheight', 0))
                    images[img] = (max(images[img][0], w), max(images[img][1], h))
                sprite = {}
    return images


sizes = {}
for name in sorted(os.listdir(PALETAS)):
    for img, (w, h) in palette_images(os.path.join(PALETAS, name)).items():
        old = sizes.get(img, (1, 1))
        sizes[img] = (max(old[0], w), max(old[1], h))

for i, (img, (w, h)) in enumerate(sorted(sizes.items())):
    # one opaque colour per image: hues a golden angle apart in name order, three brightnesses
    rgb = colorsys.hsv_to_rgb(i * 0.618034 % 1, (0.9, 0.6)[i % 2], (1.0, 0.8, 0.6)[i % 3])
    rgba = bytes(int(c * 255) for c in rgb) + b'\xff'
    texture = struct.pack('<iiiii', 0, w, h, 1, w * h * 4) + rgba * (w * h)  # Color, 1 mip level
    write(os.path.join(ROOT, 'Imagenes', img + '.xnb'), xnb('Microsoft.Xna.Framework.Content.Texture2DReader', texture))

# Music cues for SoundManager("soccer"): 0.5 s of silence, PCM 16-bit mono 22050 Hz.
RATE, SAMPLES = 22050, 11025
wave_format = struct.pack('<hhiihhh', 1, 1, RATE, RATE * 2, 2, 16, 0)
sound = (struct.pack('<i', len(wave_format)) + wave_format + struct.pack('<i', SAMPLES * 2) + bytes(SAMPLES * 2)
         + struct.pack('<iii', 0, SAMPLES, 1000 * SAMPLES // RATE))
for cue in ('presentacion', 'nivel1', 'nivel2', 'practica'):
    write(os.path.join(ROOT, 'soccer', cue + '.xnb'), xnb('Microsoft.Xna.Framework.Content.SoundEffectReader', sound))
