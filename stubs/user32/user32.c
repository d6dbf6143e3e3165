/* Stand-in for user32.dll under mono (no Windows here): only SystemParametersInfo's
 * font smoothing pair, which Character.GetFontSmoothing and SetFontSmoothing call.
 * The value is kept for this process only; glyph smoothing itself is set by stubs/fonts.conf. */
#define SPI_GETFONTSMOOTHING 0x004A
#define SPI_SETFONTSMOOTHING 0x004B

static int font_smoothing = 1;

int SystemParametersInfo(unsigned int action, unsigned int param, int *pvParam, unsigned int winIni)
{
    (void)winIni;
    if (action == SPI_GETFONTSMOOTHING && pvParam)
    {
        *pvParam = font_smoothing;
        return 1;
    }
    if (action == SPI_SETFONTSMOOTHING)
    {
        font_smoothing = param != 0;
        return 1;
    }
    return 0;
}
