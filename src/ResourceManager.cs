/*
 * Singleton wrapping a TpsResourceManager that loads the strings resource from
 * IntegratedVisionTexts.dll and hands out strings and images by name. The instance is built when
 * the class is first used; if loading fails, the error is traced and _tpsRM stays null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.IntegratedVision
{
	internal class ResourceManager
	{

		private static readonly ResourceManager _instance = new ResourceManager();
		private TpsResourceManager _tpsRM;

		private ResourceManager()
		{

			try
			{
				_tpsRM = new TpsResourceManager("DRAVEVIO.Robotics.IntegratedVision.strings", TafAssembly.Load("IntegratedVisionTexts.dll"));

			}
			catch (Exception ex) 
			{ 
        DRAVEVIO.Robotics.Dcl.NetTrace.Write("ResourceManager::ResourceManager: " + ex.Message + "\n"); 
			}

			
		}

		public static ResourceManager Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Has no guard, so it throws a NullReferenceException if the constructor failed to create
		/// _tpsRM.
		/// </summary>
		public string GetString(string name) 
		{ 
			return _tpsRM.GetString(name); 
		}


		/// <summary>
		/// Any exception, including one from reading the image size for the trace, is traced and
		/// null is returned.
		/// </summary>
		public Image GetImage(string name)
		{
			Image image = null;
			try
			{
				image = _tpsRM.GetImage(name);
        DRAVEVIO.Robotics.Dcl.NetTrace.Write("ResourceManager::GetImage: " + "Width: " + image.Width + " Height: " + image.Height + "\n");
			}
			catch (Exception ex) 
			{ 
        DRAVEVIO.Robotics.Dcl.NetTrace.Write("ResourceManager::GetImage " + ex.Message + "\n"); 
			}

			return image;
		}
	}
}
