/* Stand-in for the scanner's SDK, FingerPrintAPI_TCS3M.dll: not the real device. The scanner is the
 * folder named by TCS3M_DEVICE; each value it reports is read, when asked for, from the file of its
 * name there: version, make, model, serial, nfiq and finger (the image lying on the glass).
 * Only the functions that src/FingerPrintAPI.cs calls are here. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define IMAGE_HEADER 52
#define IMAGE_MAX 50000
#define TEMPLATE_HEADER 6
#define TEMPLATE_BODY 64

static unsigned char image[IMAGE_MAX];
static int imageLength;
static unsigned char template[TEMPLATE_HEADER + TEMPLATE_BODY];
static int templateLength;

/* Reads at most max bytes of the scanner's file name into buffer; returns the count, or -1. */
static int readDeviceFile(const char *name, unsigned char *buffer, int max)
{
    const char *device = getenv("TCS3M_DEVICE");
    char path[4096];
    FILE *file;
    int count;
    if (device == NULL)
        return -1;
    snprintf(path, sizeof path, "%s/%s", device, name);
    file = fopen(path, "rb");
    if (file == NULL)
        return -1;
    count = (int)fread(buffer, 1, max, file);
    fclose(file);
    return count;
}

static int readText(const char *name, char *text, int *SDKError)
{
    int count = readDeviceFile(name, (unsigned char *)text, 63);
    if (count < 0)
        return *SDKError = 1;
    text[count] = '\0';
    text[strcspn(text, "\r\n")] = '\0';
    return *SDKError = 0;
}

int IsDeviceConnected(int *IsConnected, int *SDKError)
{
    const char *device = getenv("TCS3M_DEVICE");
    struct stat info;
    *IsConnected = device != NULL && stat(device, &info) == 0 && S_ISDIR(info.st_mode);
    return *SDKError = 0;
}

int GetDeviceVersion(char *DeviceVersion, int *SDKError) { return readText("version", DeviceVersion, SDKError); }
int GetDeviceMake(char *DeviceMake, int *SDKError) { return readText("make", DeviceMake, SDKError); }
int GetDeviceModel(char *DeviceModel, int *SDKError) { return readText("model", DeviceModel, SDKError); }
int GetDeviceSerialNumber(char *DeviceSerialNumber, int *SDKError) { return readText("serial", DeviceSerialNumber, SDKError); }

int CaptureSample(int timeout, int index, unsigned char *freshnessFactor, int freshnessFactorlength, int *nfiq, int *SDKError)
{
    char quality[64];
    int count, i;
    imageLength = templateLength = 0;
    if (readText("nfiq", quality, SDKError) != 0)
        return *SDKError;
    count = readDeviceFile("finger", image + IMAGE_HEADER, IMAGE_MAX - IMAGE_HEADER);
    if (count < 0)
        return *SDKError = 1;
    *nfiq = atoi(quality);
    memset(image, 0, IMAGE_HEADER);
    memset(template, 0, sizeof template);
    for (i = 0; i < count; i++)
        template[TEMPLATE_HEADER + i % TEMPLATE_BODY] ^= image[IMAGE_HEADER + i];
    imageLength = IMAGE_HEADER + count;
    templateLength = sizeof template;
    return *SDKError = 0;
}

int GetCapturedImageandTemplateEx(unsigned char *Image, int *ImageLen, unsigned char *Template, int *TemplateLen, int FLAGS, int *SDKError)
{
    *ImageLen = *TemplateLen = 0;
    if (FLAGS == 1)
        memcpy(Image, image, *ImageLen = imageLength);
    else if (FLAGS == 2)
        memcpy(Template, template, *TemplateLen = templateLength);
    return *SDKError = 0;
}
