/*
 * Stand-in for Windows' user32, the host's window manager library, so that cmInstaller runs under
 * Mono. It holds only what NativeMethods imports. RegisterWindowMessage gives every process the
 * same id for the same name, within 0xC000-0xFFFF as on Windows; PostMessage delivers nothing and
 * returns 0 (failure).
 */

int RegisterWindowMessage(const char *aMessage)
{
    unsigned int lHash = 2166136261u;  /* FNV-1a */
    for (; *aMessage; aMessage++)
        lHash = (lHash ^ (unsigned char)*aMessage) * 16777619u;
    return 0xC000 + (int)(lHash % 0x4000);
}

int PostMessage(void *aHwnd, int aMsg, void *aWparam, void *aLparam)
{
    return 0;
}
