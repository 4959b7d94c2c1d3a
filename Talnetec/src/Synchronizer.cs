/*
 * Holds, per channel, a list of marker times read from an XML file and turns a playback time into
 * the seconds elapsed since each channel's latest passed marker. The Hashtable given to the
 * constructor is shared with its owner, and SetTime writes each result into it under the channel
 * number. Before Load runs every channel is null, so SetTime writes nothing.
 */
using System;
using System.Xml;
using System.Collections;

public class Synchronizer
{
	
	public Hashtable Samples;
	public Synchronizer(Hashtable samples)
	{
		// Room for channels 0 to 254.
		TimeMatrix=new double[255][];	
		
		Samples=samples;
	}
	
	struct SynchronizerNode {
			public double Time;
			public string Label;
			
			public override string ToString ()
			{
				return "Time :"+Time+"\tLabel :"+Label;
			}
		}
		
	double[][] TimeMatrix;
	
	public void Load(string filename)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(filename);
		
		int i;
        var rootNodes=doc.SelectNodes("//Synchronizer/Channel");
        foreach (XmlNode nodeChannel in rootNodes) {
            
            i= Convert.ToInt32(nodeChannel.Attributes.GetNamedItem("id").InnerText);
            if (i>=255)
            {
            	throw new Exception("max # of channels is 255");
            }
            Console.WriteLine("processing channel : ["+i+"]");
            Console.WriteLine("processing channel : ["+nodeChannel.Attributes.GetNamedItem("label").InnerText+"]");
            
            ArrayList al = new ArrayList();
            
            foreach (XmlNode nodeStart in nodeChannel.ChildNodes) {
            	SynchronizerNode node = new SynchronizerNode();
            	node.Time=Convert.ToDouble(nodeStart.Attributes.GetNamedItem("time").InnerText);
            	node.Label=nodeStart.Attributes.GetNamedItem("label").InnerText;
				
				al.Add(node.Time);

   

            }
            // Times keep their file order, and SetTime's scan stops at the first later marker, so
            // they must be ascending.
            TimeMatrix[i]=(double[])al.ToArray(typeof(double));
        }
        
        //show syncmatrix
        for (int j=0;j<TimeMatrix.Length;j++) {
        	if (TimeMatrix[j]!=null) {
        		System.Console.Write("channel "+j);
        		for (int x=0;x<TimeMatrix[j].Length;x++) {
        		}
	        	System.Console.WriteLine();
        	}
        }
	}
	
	public void SetTime(double time)
	{
		for (int i=0;i<TimeMatrix.Length;i++) {
        	if (TimeMatrix[i]!=null) {
        		int start=0;
        		// Finds the last marker not after time: with marks 0, 2.5 and 4 and time 3.0,
        		// start stops at 1 and the sample is 0.5. Before the first mark start stays 0 and
        		// the value is negative.
        		while (start<TimeMatrix[i].Length-1 && time>=TimeMatrix[i][start+1]) {
					start++;
        		}
				Samples[i]=time-TimeMatrix[i][start];
        	}
        }
	}
}
