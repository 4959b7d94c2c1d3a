/*
 * Builds the show from script XML. Each element under script is handled in file order: effects
 * creates, initialises and adds effects to effectManager, include loads another script the same
 * way, module registers a plugin assembly, and textures creates and registers textures. Everything
 * is resolved as it is read, so modules and textures must come before the effects that name them.
 * Effect parameters become typed values, texture references or Parser expressions that read the
 * music's Samples table.
 */
using System;
using System.Xml;
using Talnetec;



namespace Talnetec{
    /// <summary>
    /// handles script loading and stuff like this
    /// </summary>
    class Script
    {
        
        Console console;
        
        public EffectManager effectManager;
        
        /// <summary>
        /// Starts with a private EffectManager; because the field is public, a caller can put in
        /// the shared manager before loading so the effects land there.
        /// </summary>
        public Script(){
            console = new Console();
            effectManager = new EffectManager();
        }
        
        
        public void Load(XmlNodeList nodeList)
        {
            // LoadXml selects elements only, so comments under script never reach this switch; any
            // element name not listed throws.
            foreach (XmlNode node in nodeList)    // Iterates through the nodeList of element nodes
            {
                switch(node.Name)
                {
                    case "effects":
                        foreach (XmlNode child in node.ChildNodes){
                            // Only effect children are used; other children of effects are skipped
                            // without error.
                            if (child.Name=="effect") {
                                
                                console.WriteLine(child.Name);
                                Effect effect=LoadEffect(child);
                                console.WriteLine("(effect) adding effect : "+effect.Name);
                                console.WriteLine("(effect) adding effect : "+effect);
                                // Init runs before the effect joins the list, so an effect that
                                // throws in Init is never drawn.
                                effect.Init();
                                effectManager.Effects.Add(effect);
                            }
                        }
                    break;
                    case "include":
                        LoadInclude(node.ChildNodes);
                    break;
                    case "module":
                        LoadModule(node.ChildNodes);
                    break;
                    case "textures":
                        // Every child node goes to LoadTexture, which reads a name attribute, so
                        // textures should hold only texture elements.
                        foreach (XmlNode child in node.ChildNodes) {
                            LoadTexture(child);
                        }
                    break;
                    default:
                        throw new Exception("unknown element : "+node.Name+" = "+node.InnerText);
                }
            }
        }
        
        public void LoadModule(XmlNodeList nodeList)
        {
            // Each filename child loads one assembly through the effect manager, using the path as
            // written.
            foreach (XmlNode child in nodeList) 
            {
                switch(child.Name)
                {
                    case "filename":
                        effectManager.LoadModule(child.InnerText);
                    break;
                    default:
                        throw new Exception("(loadmodule) unknown element : "+child.Name+" = "+child.InnerText);
                }
            }
        }
        
        public void LoadInclude(XmlNodeList nodeList)
        {
            foreach (XmlNode child in nodeList) 
            {
                switch(child.Name)
                {
                    case "filename":
                        // Recurses into LoadXml, so the included file's elements are processed
                        // before the rest of this file.
                        LoadXml(child.InnerText);
                    break;
                    default:
                        throw new Exception("(loadnclude) unknown element : "+child.Name+" = "+child.InnerText);
                }
            }
        }
        
        
        public Effect LoadEffect(XmlNode effectNode)
        {
            // The type attribute names an Effect class registered by a loaded module; CreateEffect
            // throws for an unknown name.
            Effect effect = effectManager.CreateEffect(effectNode.Attributes.GetNamedItem("type").InnerText);
            // uuiterst nuttig.. enigste manier om zo te checken... zoiets mag wel hardere error gooien dan is plaats.
            if (effect==null){
                throw new Exception("plugin \""+effectNode.InnerText+"\" not found");
            }
            effect.Name = effectNode.Attributes.GetNamedItem("name").InnerText;
            console.WriteLine(effect.Name);
            
            double start,stop;
            
            // start and stop are in seconds and parsed with the current culture: start="12.5"
            // stop="20" gives a span from 12.5 s to 20 s, which EffectManager maps onto a timer
            // from 0 to 1.
            start = Convert.ToDouble(effectNode.Attributes.GetNamedItem("start").InnerText);
            stop  = Convert.ToDouble(effectNode.Attributes.GetNamedItem("stop").InnerText);
            effect.Start = TimeSpan.FromSeconds(start);
            effect.Stop  = TimeSpan.FromSeconds(stop);
            
            
            string name;
            
            Parser parser;
            
            // Each handled case ends with continue, which moves on to the next child, so only a
            // node name that matches no case falls through to the throw below.
            foreach(XmlNode node in effectNode.ChildNodes){
                console.WriteLine("doing node : "+node.Name);
                
                switch(node.Name){
                    case "rendertarget":
                        // The named texture must already be registered, so its textures element
                        // has to come earlier in the script.
                        effect.RenderTarget=TextureManager.Get(node.Attributes.GetNamedItem("texture").InnerText);
                        
                        continue;
                    case "parameter":
                        
                        switch(node.Attributes.GetNamedItem("type").InnerText){
                            case "effect":
                                
                                foreach (XmlNode child in node.ChildNodes)
                                {
                                    switch(child.Name){
                                        case "reference":
                                        
                                            name = child.Attributes.GetNamedItem("name").InnerText;
                                            
                                            console.WriteLine("(effect.subeffect) adding subeffect : "+name);
                                        break;
                                        default:
                                            throw new Exception("(effect.subeffect) unknown effect element : "+child.Name+" = "+child.InnerText);
                                    }
                                }
                                console.WriteLine("done!");
                                break;
                            case "function":
                                name = node.Attributes.GetNamedItem("name").InnerText;
                                console.WriteLine("(effect.function) adding : "+name+" = "+node.Attributes.GetNamedItem("value").InnerText);
                                // The value text becomes a Parser tied to Music's Samples table,
                                // so the expression can use the per-channel sync times that
                                // UpdateSamples refreshes.
                                parser = new Parser(node.Attributes.GetNamedItem("value").InnerText);
                                parser.SetSample(Core.Music.Samples);
                                effect.SetParam(name,parser);
                                
                            break;
                            case "texture":
                                //set a texture parameter
                                effect.SetParam(node.Attributes.GetNamedItem("name").InnerText,
                                                TextureManager.Get(node.Attributes.GetNamedItem("value").InnerText));
                            break;
                            // Type names follow .NET names: System.String passes the text as it
                            // is, and System.Int32 converts it with Convert.ToInt32, which throws
                            // on non-numeric text.
                            case "System.String":
                                effect.SetParam(node.Attributes.GetNamedItem("name").InnerText,
                                                node.Attributes.GetNamedItem("value").InnerText);
                            break;
                            case "System.Int32":
                                effect.SetParam(node.Attributes.GetNamedItem("name").InnerText,
                                                Convert.ToInt32(node.Attributes.GetNamedItem("value").InnerText));
                            break;
                            default:
                                throw new Exception("(loadEffect) unknown parameter type : "+node.Name+" = "+node.InnerText);
                        }
                        continue;
                    // Comment nodes inside an effect are logged and skipped.
                    case "#comment":
                        //skip
                        console.WriteLine("comment : "+node.InnerText);
                        continue;
                }
                
                throw new Exception("(loadEffect) unknown element (outer) : "+node.Name+" = "+node.InnerText);
            }
            
            // check if all parameters are validated
            if (!effect.ValidateParameters()) {
                throw new Exception("some required parameters not definded");
            }
            return effect;
            
        }
        
        
        
        public Texture LoadTexture(XmlNode rootNode)
        {
            // Makes a new Texture for each element and applies its children in file order. The
            // finished texture is added to TextureManager, so effects and render targets can find
            // it by name.
            Texture texture = new Texture();
            
            console.WriteLine("texture load called");
            
            // init texture.
            string rendermode="";
            
            texture.Name = rootNode.Attributes.GetNamedItem("name").InnerText;
            foreach (XmlNode node in rootNode.ChildNodes) {
                switch(node.Name)
                {
                    case "filename":
                        texture.Load(node.InnerText);
                    break;
                    case "size":
                        // int.Parse throws on a missing or non-numeric size value.
                        texture.Width  = int.Parse(node.Attributes.GetNamedItem("width").InnerText);
                        texture.Height = int.Parse(node.Attributes.GetNamedItem("height").InnerText);
                    break;
                    case "resize-filter":
                        // Filter names are stored as strings for Texture to interpret.
                        texture.Filter.Horizontal = node.Attributes.GetNamedItem("horizontal").InnerText;
                        texture.Filter.Vertical   = node.Attributes.GetNamedItem("vertical").InnerText;
                    break;
                    default:
                        throw new Exception("(loadTexture) unknown element : "+node.Name+" = "+node.InnerText);
                }
                
            }
            TextureManager.Add(texture);
            
            return texture;
        }
        
        
        public void LoadXml(string filename)
        {
            //load xml stuff
            XmlDocument doc=new XmlDocument();
            doc.Load(filename);
            Load(doc.SelectNodes("//script/*"));
        }
        public override string ToString ()
        {
            return effectManager.ToString ();
        }
    
    }
}
