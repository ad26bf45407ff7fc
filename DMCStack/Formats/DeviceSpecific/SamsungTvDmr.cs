/*
 * Chooses the resolution to send to a Samsung DTV DMR model 1.0 renderer, trying MPEG_PS_NTSC,
 * then LPCM, then MP3 profiles, and returns null if none match.
 */
using System.Collections.Generic;
using DMCStack.Common;
using DMCStack.MediaRenderer;

namespace DMCStack.Formats.DeviceSpecific
{

	internal class DeviceShimAttribute : System.Attribute
	{

	}

	[DeviceShim]
	class SamsungTvDmr : DeviceShim
	{
		protected override Resolution GetPreferredResolution(List<Resolution> selected, string type)
		{

			// Separate passes mean profile order wins over list order: a later NTSC entry beats an
			// earlier LPCM one.
			foreach (Resolution r in selected)
			{
				if (r.Protocol.Contains("DLNA.ORG_PN=MPEG_PS_NTSC"))
				{
					return r;
				}
			}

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
			if (renderer.ModelName == null)
				return false;

			return renderer.ModelName.Contains("Samsung DTV DMR") && renderer.ModelNumber == "1.0";
		}
	}
}
