/*
 * Light object that reads a colour string, an intensity and a radius from its tile, then converts
 * the colour and passes all three to its ILightBlock component.
 */
using UnityEngine;

using World.Settings;
using World.Construction;
using World.Interfaces;

namespace World.Implementations.RoomObjects {
	class LightBlock : StaticRoomObject {
		internal LightBlock( PrefabListItem prefab, FileTile fileTile ) : base( prefab, fileTile.Position ) {
			color = fileTile.Variables["color"].StringValue;
			intensity = fileTile.Variables["intensity"].IntValue;
			radius = fileTile.Variables["radius"].IntValue;
		}
		
		private string color;
		private int intensity;
		private int radius;
		
		protected override void SetCustomData() {
			base.SetCustomData();
			ILightBlock lightBlock = (ILightBlock)Component;

			// A colour that is not exactly 8 characters is logged, and none of colour, intensity
			// or radius is set.
			if (color.Length != 8) {
				Debug.Log( color + " <- string is not 8 characters long." );
				return;
			}
			// Each pair of hex digits is read in RGBA order and divided by 255. For example,
			// "FF800040" gives r 1, g about 0.502, b 0 and a about 0.251. A non-hex character
			// throws FormatException.
			uint r = System.Convert.ToUInt32( "" + color[0] + color[1], 16 );
			uint g = System.Convert.ToUInt32( "" + color[2] + color[3], 16 );
			uint b = System.Convert.ToUInt32( "" + color[4] + color[5], 16 );
			uint a = System.Convert.ToUInt32( "" + color[6] + color[7], 16 );
			
			lightBlock.Color = new Color(
				(float)r / 0xFF,
				(float)g / 0xFF,
				(float)b / 0xFF,
				(float)a / 0xFF );
			lightBlock.Intensity = intensity;
			lightBlock.Radius = radius;
		}
	}
}
