/* Stand-in devices: file access to the PRIROVIO_DEVICE folder (see device.h). */
#include "device.h"
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

const char *dev_path(const char *name)
{
    static __thread char path[4096];
    const char *dir = getenv("PRIROVIO_DEVICE");
    if (!dir || !*dir)
        return NULL;
    snprintf(path, sizeof path, "%s/%s", dir, name);
    return path;
}

static FILE *dev_open(const char *name, const char *mode)
{
    const char *path = dev_path(name);
    return path ? fopen(path, mode) : NULL;
}

int dev_exists(const char *name)
{
    FILE *f = dev_open(name, "rb");
    if (f)
        fclose(f);
    return f != NULL;
}

int dev_read(const char *name, unsigned char *buf, int max)
{
    FILE *f = dev_open(name, "rb");
    if (!f)
        return -1;
    int n = (int)fread(buf, 1, max, f);
    fclose(f);
    return n;
}

int dev_write(const char *name, const unsigned char *buf, int len)
{
    FILE *f = dev_open(name, "wb");
    if (!f)
        return -1;
    int ok = (int)fwrite(buf, 1, len, f) == len;
    return fclose(f) == 0 && ok ? 0 : -1;
}

int dev_text(const char *name, char *buf, int max)
{
    FILE *f = dev_open(name, "rb");
    if (!f)
        return -1;
    if (!fgets(buf, max, f))
        buf[0] = 0;
    fclose(f);
    buf[strcspn(buf, "\r\n")] = 0;
    return (int)strlen(buf);
}

int dev_hex(const char *name, unsigned char *buf, int max)
{
    char text[8192];
    FILE *f = dev_open(name, "rb");
    if (!f)
        return -1;
    int n = (int)fread(text, 1, sizeof text - 1, f), count = 0, high = -1;
    fclose(f);
    for (int i = 0; i < n && count < max; i++) {
        if (!isxdigit((unsigned char)text[i]))
            continue;
        int digit = isdigit((unsigned char)text[i]) ? text[i] - '0' : (toupper((unsigned char)text[i]) - 'A' + 10);
        if (high < 0)
            high = digit;
        else {
            buf[count++] = (unsigned char)(high << 4 | digit);
            high = -1;
        }
    }
    return count;
}

int dev_mem_read(const char *name, long offset, unsigned char *buf, int len)
{
    FILE *f = dev_open(name, "rb");
    if (!f)
        return -1;
    memset(buf, 0, len);
    if (fseek(f, offset, SEEK_SET) == 0)
        fread(buf, 1, len, f);
    fclose(f);
    return len;
}

int dev_mem_write(const char *name, long offset, const unsigned char *buf, int len)
{
    FILE *f = dev_open(name, "r+b");
    if (!f)
        f = dev_open(name, "w+b");
    if (!f)
        return -1;
    int ok = fseek(f, offset, SEEK_SET) == 0 && (int)fwrite(buf, 1, len, f) == len;
    return fclose(f) == 0 && ok ? 0 : -1;
}
