/* Plain stand-in for the phone's OpenGL ES driver (libgles_cm.dll), built into libgles_cm.so in
 * the program's folder. No renderer is rebuilt: the launcher finds the driver, as it finds the
 * real one, and the OpenGLES binding stand-in draws what it is given with GDI+. */
int glGetError(void)
{
    return 0;
}
