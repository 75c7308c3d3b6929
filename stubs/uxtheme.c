/*
 * Stand-in for the Windows uxtheme.dll visual style calls. X11 has no visual styles: no theme
 * opens (OpenThemeData returns NULL, so callers use SystemColors.Control), and SetWindowTheme and
 * CloseThemeData succeed without doing anything.
 */
void *OpenThemeData(void *hWnd, const void *classList) { return 0; }
int CloseThemeData(void *hTheme) { return 0; }
int SetWindowTheme(void *hWnd, const void *subAppName, const void *subIdList) { return 0; }
