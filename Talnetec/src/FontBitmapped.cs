//http://www.glprogramming.com/red/chapter09.html#name4
using Tao.OpenGl;
public class FontBitmapped{
    /// <summary>
    /// Base id of the 128 display lists from glGenLists. The list that draws character code c is
    /// fontOffset + c, so 'A' (65) lives at fontOffset + 65. glGenLists returns 0 when it cannot
    /// reserve the range.
    /// </summary>
    private int fontOffset;
    /// <summary>
    /// A blank 13-row glyph compiled for the space character: it draws no pixels, but its list
    /// still moves the raster position on by 10 pixels like any letter.
    /// </summary>
    private byte[] space=new byte[]{0x00,0x00,0x00,0x00,
                                    0x00,0x00,0x00,0x00,
                                    0x00,0x00,0x00,0x00,0x00};
    
    /// <summary>
    /// Holds one row per letter in alphabetical order, row i for character 'A' + i, making 26 rows
    /// of 13 bytes. Each byte is one 8-pixel line of the glyph with its high bit as the leftmost
    /// pixel, and glBitmap takes the first byte as the bottom line.
    /// </summary>
    private byte[,] letters=new byte[,]{//A
                                     {0x00,0x00,0xc3,0xc3,0xc3,0xc3,0xff,
                                        0xc3,0xc3,0xc3,0x66,0x3c,0x18},
                                        
                                     //B
                                     {0x00,0x00,0xfe,0xc7,0xc3,0xc3,0xc7,
                                        0xfe,0xc7,0xc3,0xc3,0xc7,0xfe},
                                        
                                    //C
                                     {0x00,0x00,0x7e,0xe7,0xc0,0xc0,0xc0,
                                        0xc0,0xc0,0xc0,0xc0,0xe7,0x7e},
                                        
                                     //D
                                     {0x00,0x00,0xfc,0xce,0xc7,0xc3,0xc3,
                                        0xc3,0xc3,0xc3,0xc7,0xce,0xfc},
                                        
                                     //E
                                     {0x00,0x00,0xff,0xc0,0xc0,0xc0,0xc0,
                                        0xfc,0xc0,0xc0,0xc0,0xc0,0xff},
                                        
                                     //F
                                     {0x00,0x00,0xc0,0xc0,0xc0,0xc0,0xc0,
                                        0xc0,0xfc,0xc0,0xc0,0xc0,0xff},
                                        
                                     //G
                                     {0x00,0x00,0x7e,0xe7,0xc3,0xc3,0xcf,
                                        0xc0,0xc0,0xc0,0xc0,0xe7,0x7e},
                                        
                                     //H
                                     {0x00,0x00,0xc3,0xc3,0xc3,0xc3,0xc3,
                                        0xff,0xc3,0xc3,0xc3,0xc3,0xc3},
                                        
                                     //I
                                     {0x00,0x00,0x7e,0x18,0x18,0x18,0x18,
                                        0x18,0x18,0x18,0x18,0x18,0x7e},
                                        
                                     //J
                                     {0x00,0x00,0x7c,0xee,0xc6,0x06,0x06,
                                        0x06,0x06,0x06,0x06,0x06,0x06},
                                     
                                     //K
                                     {0x00,0x00,0xc3,0xc6,0xcc,0xd8,0xf0,
                                        0xe0,0xf0,0xd8,0xcc,0xc6,0xc3},
                                     
                                     //L
                                     {0x00,0x00,0xff,0xc0,0xc0,0xc0,0xc0,
                                        0xc0,0xc0,0xc0,0xc0,0xc0,0xc0},
                                     //M
                                     {0x00,0x00,0xc3,0xc3,0xc3,0xc3,0xc3,
                                        0xc3,0xdb,0xff,0xff,0xe7,0xc3},
                                     
                                     //N
                                     {0x00,0x00,0xc7,0xc7,0xcf,0xcf,0xdf,
                                        0xdb,0xfb,0xf3,0xf3,0xe3,0xe3},
                                     //O
                                     {0x00,0x00,0x7e,0xe7,0xc3,0xc3,0xc3,
                                        0xc3,0xc3,0xc3,0xc3,0xe7,0x7e},
                                     //P
                                     {0x00,0x00,0xc0,0xc0,0xc0,0xc0,0xc0,
                                        0xfe,0xc7,0xc3,0xc3,0xc7,0xfe},
                                     //Q
                                     {0x00,0x00,0x3f,0x6e,0xdf,0xdb,0xc3,
                                        0xc3,0xc3,0xc3,0xc3,0x66,0x3c},
                                        
                                     //R
                                     {0x00,0x00,0xc3,0xc6,0xcc,0xd8,0xf0,
                                        0xfe,0xc7,0xc3,0xc3,0xc7,0xfe},
                                     
                                     //S
                                     {0x00,0x00,0x7e,0xe7,0x03,0x03,0x07,
                                        0x7e,0xe0,0xc0,0xc0,0xe7,0x7e},
                                     
                                     //T
                                     {0x00,0x00,0x18,0x18,0x18,0x18,0x18,
                                        0x18,0x18,0x18,0x18,0x18,0xff},
                                     
                                     //U
                                     {0x00,0x00,0x7e,0xe7,0xc3,0xc3,0xc3,
                                        0xc3,0xc3,0xc3,0xc3,0xc3,0xc3},
                                     
                                     //V
                                     {0x00,0x00,0x18,0x3c,0x3c,0x66,0x66,
                                        0xc3,0xc3,0xc3,0xc3,0xc3,0xc3},
                                     
                                     //W
                                     {0x00,0x00,0xc3,0xe7,0xff,0xff,0xdb,
                                        0xdb,0xc3,0xc3,0xc3,0xc3,0xc3},
                                     
                                     //X
                                     {0x00,0x00,0xc3,0x66,0x66,0x3c,0x3c,
                                        0x18,0x3c,0x3c,0x66,0x66,0xc3},
                                     
                                     //Y
                                     {0x00,0x00,0x18,0x18,0x18,0x18,0x18,
                                        0x18,0x3c,0x3c,0x66,0x66,0xc3},
                                     
                                     //Z
                                     {0x00,0x00,0xff,0xc0,0xc0,0x60,0x30,
                                        0x7e,0x0c,0x06,0x03,0x03,0xff}};



    
    /// <summary>
    /// Compiles the glyph lists straight away, so an OpenGL context must be current when this runs.
    /// </summary>
    public FontBitmapped()
    {
      MakeRasterFont();

    }

    /// <summary>
    /// Builds one display list for each uppercase letter plus one for space. Every other code among
    /// the 128 reserved ids gets no list, and OpenGL ignores calls to an id with no list, so such
    /// characters draw nothing and do not move the raster position.
    /// </summary>
    private void MakeRasterFont()
    {
        int i,j;
        byte[] bitmap=new byte[13];
        // Each row is one byte wide, and alignment 1 makes OpenGL read the rows back to back; with
        // the default of 4 it would skip three bytes after each row. This setting stays in effect
        // for later pixel uploads.
        Gl.glPixelStorei (Gl.GL_UNPACK_ALIGNMENT, 1);
        fontOffset=Gl.glGenLists (128);
        // i indexes the glyph table while j walks the character codes from 65 ('A') to 90 ('Z'),
        // keeping the two in step.
        for (i=0, j = 'A'; i < 26; i++, j++) {
            int count=0;
            // Copies the 2-D row into the flat buffer that glBitmap takes. One buffer can serve
            // every letter because GL_COMPILE stores the bitmap data in the list when it is
            // compiled.
            for (int k=0; k < 13; k++) {
                bitmap[count]=letters[i,k];
                count++;
            }
            Gl.glNewList(fontOffset + j, Gl.GL_COMPILE);
            // Draws an 8x13 bitmap with origin (0, 2), so the glyph sits 2 pixels below the raster
            // position, then advances x by 10: 8 pixels of glyph plus a 2-pixel gap.
            Gl.glBitmap(8, 13, 0.0F, 2.0F, 10.0F, 0.0F, bitmap);
            Gl.glEndList();
        }
        	// 32 is the code of ' ', so spaces in the text call this blank list.
        	Gl.glNewList(fontOffset + 32, Gl.GL_COMPILE);
			Gl.glBitmap(8, 13, 0.0F, 2.0F, 10.0F, 0.0F, space);
			Gl.glEndList();
    }

    private void PrintString(string text)
    {
    /*
     * Push the GL_LIST_BIT to ensure that any display list active
     * when PrintString() is called is restored for subsequent
     * commands. This is done in case PrintString() is called by the
     * user from within their own display lists.
     */
      Gl.glPushAttrib(Gl.GL_LIST_BIT);
    /*
     * Set the display list base register so that each successive
     * display list call references the display list index for
     * the appropriate ASCII character. (A - 65)
     */
      Gl.glListBase(fontOffset);
      // Each char is cast to a byte, keeping its low 8 bits, and that byte is the list offset from
      // the base: "HI" gives 72 and 73 and calls lists fontOffset + 72 and fontOffset + 73. An
      // empty string calls no lists.
      byte[] bytes= new byte[text.Length];
        for (int i=0;i<text.Length;i++)
            bytes[i] = (byte)text[i];
    /*
     * Call the display lists, one for each character
     */
      Gl.glCallLists(text.Length,Gl.GL_UNSIGNED_BYTE,bytes);
      // Restores the list base that was active before glListBase.
      Gl.glPopAttrib ();
    }



    /// <summary>
    /// Draws text with its raster position at (x, y) of an 80x50 grid over the viewport.
    /// </summary>
    public void Write(int x,int y,string text)
    {
        float[] col={1f,1f,1f};
        
        // Replaces the modelview matrix with an 80x50 orthographic mapping. The matrix is saved
        // first and restored by glPopMatrix, so the caller's modelview comes back unchanged; the
        // projection matrix is left as it is.
        Gl.glMatrixMode(Gl.GL_MODELVIEW);
      Gl.glPushMatrix();
        Gl.glLoadIdentity();
        Gl.glOrtho(0.0,80.0,0.0,50.0,-1.0,1.0);

      // Clears the whole colour buffer first, so anything drawn earlier in the frame is erased.
      Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
      // The colour is set before glRasterPos2i because setting the raster position latches the
      // current colour for the bitmaps that follow.
      Gl.glColor3fv(col);
      Gl.glRasterPos2i(x, y);
      PrintString(text);
      Gl.glFlush();
      Gl.glPopMatrix();
    }
}
