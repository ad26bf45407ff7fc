/*
 * Chooses the resolution for a Sonos ZonePlayer renderer, preferring an LPCM profile over MP3 and
 * returning null when the list offers neither.
 */
using System.Collections.Generic;
using DMCStack.Common;
using DMCStack.MediaRenderer;

namespace DMCStack.Formats.DeviceSpecific
{
	[DeviceShim]
	class SonosZonePlayer : DeviceShim
	{
		protected override Resolution GetPreferredResolution(List<Resolution> selected, string type)
		{
			foreach (Resolution r in selected)
			{
				if (r.Protocol.Contains("DLNA.ORG_PN=LPCM"))
				{
					return r;
				}
			}

			foreach (Resolution r in selected)
			{
				if (r.Protocol.Contains("DLNA.ORG_PN=MP3"))
				{
					return r;
				}
			}

			return null;
		}

		protected override bool VerifyDevice(Renderer renderer)
		{
			// Checking for null first keeps Contains from throwing on renderers without a model
			// name.
			if (renderer.ModelName == null)
				return false;

			return renderer.ModelName.Contains("Sonos ZonePlayer");
		}
	}
}
