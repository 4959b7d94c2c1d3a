/*
 * Draws one textured, alpha-blended quad whose size, position, rotation, texture window and
 * opacity come from expression parameters. Each Draw pushes the current timer into variable 0 of
 * every expression, then evaluates them to build the transform and texture coordinates. Only the
 * matrix stack is restored afterwards.
 */
using System;
using Tao.OpenGl;
using System.Runtime.CompilerServices;
namespace Talnetec.Effects {
	using Console = System.Console;
	public class Layer:Effect {
		/// <summary>
		/// With width and height at 1, the quad keeps its unit extent of -1 to 1 on each axis.
		/// </summary>
		public Parameter width=new Parameter("",typeof(Parser),new Parser("1"));
		public Parameter height=new Parameter("",typeof(Parser),new Parser("1"));
		public Parameter x=new Parameter("",typeof(Parser),new Parser("0"));
		public Parameter y=new Parameter("",typeof(Parser),new Parser("0"));
		public Parameter u=new Parameter("",typeof(Parser),new Parser("0"));
		public Parameter v=new Parameter("",typeof(Parser),new Parser("0"));
		public Parameter rotate=new Parameter("",typeof(Parser),new Parser("0"));
		public Parameter uScale=new Parameter("",typeof(Parser),new Parser("1"));
		public Parameter vScale=new Parameter("",typeof(Parser),new Parser("1"));
		public Parameter alpha=new Parameter("",typeof(Parser),new Parser("0.9"));
		public Parameter texture=new Parameter("texture object",typeof(Texture));
		public Parameter timer=new Parameter("",typeof(double),0.0);

		public Layer() {
			Console.WriteLine("Layer constructor called");
		}
		~Layer(){
			Console.WriteLine("deinit called");
		}
		public override object Draw() {
			// Every expression gets the timer before the first Calculate, so all of them evaluate
			// against the same time.
			Texture tex=(Texture)texture.Value;
			((Parser)width.Value).SetVar(0,(double)timer.Value);
			((Parser)height.Value).SetVar(0,(double)timer.Value);
			((Parser)x.Value).SetVar(0,(double)timer.Value);
			((Parser)y.Value).SetVar(0,(double)timer.Value);
			((Parser)this.u.Value).SetVar(0,(double)timer.Value);
			((Parser)this.v.Value).SetVar(0,(double)timer.Value);
			((Parser)uScale.Value).SetVar(0,(double)timer.Value);
			((Parser)vScale.Value).SetVar(0,(double)timer.Value);
			((Parser)alpha.Value).SetVar(0,(double)timer.Value);
			((Parser)rotate.Value).SetVar(0,(double)timer.Value);
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			// Transforms apply to vertices in reverse order: scale, then translate, then rotate
			// about the origin, so x 0.5 with rotate 90 moves the quad's centre from (0.5,0) to
			// (0,0.5).
			Gl.glRotated(((Parser)rotate.Value).Calculate(),0,0,1);
			Gl.glTranslated(((Parser)x.Value).Calculate(),((Parser)y.Value).Calculate(),0);
			Gl.glScaled(((Parser)width.Value).Calculate(),((Parser)height.Value).Calculate(),1);
			tex.Bind();
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
			// A null alpha falls back to the same 0.9 opacity as the default expression.
			if(alpha.Value!=null) {
				double alph=((Parser)alpha.Value).Calculate();
				Gl.glColor4d(1.0, 1.0, 1.0, alph);
			} else {
				Gl.glColor4d(1.0, 1.0, 1.0, 0.9);
			}
			double u=((Parser)this.u.Value).Calculate();
			double v=((Parser)this.v.Value).Calculate();
			double us=((Parser)uScale.Value).Calculate();
			double vs=((Parser)vScale.Value).Calculate();
			Gl.glEnable(Gl.GL_TEXTURE_2D);
			Gl.glBegin(Gl.GL_QUADS);
			// u and v offset the texture window and the scales set its span, so u 0.25 with uScale
			// 0.5 samples s from 0.25 to 0.75.
			Gl.glTexCoord2d(u, v);
			Gl.glVertex2d(-1, 1);
			Gl.glTexCoord2d(us + u, v);
			Gl.glVertex2d(1,1);
			Gl.glTexCoord2d(us +u, vs + v);
			Gl.glVertex2d(1, -1);
			Gl.glTexCoord2d(u, vs + v);
			Gl.glVertex2d(-1, -1);
			Gl.glEnd();
			Gl.glPopMatrix();
			return 0;
		}
	}
}
