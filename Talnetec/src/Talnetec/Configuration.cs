 /*
  * Reads video settings from an XML file. Each element under configuration/video either sets a
  * property on the shared Core.Video or records a loading or default image file name, and any
  * other element aborts with an exception. Core.Video must exist before Load is called.
  */
 using System;
using System.Xml;

namespace Talnetec{
    
    public class Configuration{
        public string DataPath="data/";

        //Loading image
        public string LoadingImage = "";

        //defaultimage-to-shutup-the-whiners
        public string DefaultImage = "";

        public Configuration(){
            
        }

        public void Load(string filename){

            if (Core.Video == null) {
                throw new Exception("[ERROR] video not inited in configuration");
            }
            XmlDocument doc=new XmlDocument();
            // The file name is relative to DataPath, so "configuration.xml" opens
            // data/configuration.xml.
            doc.Load(DataPath+filename);
            
			XmlNodeList list=doc.SelectNodes("//configuration/video/*");
            
            foreach (XmlNode node in list)
            {
                switch(node.Name)
                {
                	case "title":
                		Core.Video.Title = node.InnerText;
                	break;
                	case "width":
                		Core.Video.Width = Convert.ToInt32(node.InnerText);
                	break;
                	case "height":
                		Core.Video.Height = Convert.ToInt32(node.InnerText);
                	break;
                	case "fullscreen":
                    	// Convert.ToBoolean accepts only "True" or "False", ignoring case and
                    	// surrounding spaces; any other text throws FormatException.
                    	Core.Video.FullScreen = Convert.ToBoolean(node.InnerText);
                	break;
                	case "motionblur":
                    	Core.Video.MotionBlur = Convert.ToBoolean(node.InnerText);
                	break;
                    case "loadingImage":
                        // The file name comes from a filename attribute, not the element text;
                        // without that attribute GetNamedItem returns null and reading it throws.
                        LoadingImage = node.Attributes.GetNamedItem("filename").InnerText;
                    break;
                    case "defaultImage":
                        DefaultImage = node.Attributes.GetNamedItem("filename").InnerText;
                    break;
                    default:
                        throw new Exception("unknown element in video section : "+node.Name+" = "+node.InnerText);
                }
            }
        }
		public override string ToString ()
		{
			return "datapath : "+DataPath;
		}
    }
    
}
