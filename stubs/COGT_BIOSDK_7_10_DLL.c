/* Stand-in for the template matcher, COGT_BIOSDK_7_10_DLL.dll: not a fingerprint matcher. It scores
 * two templates by the share of positions at which they hold the same byte, 20000 for the same
 * template, and writes a short status text into Message, as the matcher does. Only the two functions
 * that src/FingerPrintAPI.cs calls are here. */
#include <string.h>

int COGENT_BIOSDK710_INIT_MATCH(unsigned char *DataPath, unsigned char *Password, int *Parameter, unsigned char *Message)
{
    strcpy((char *)Message, "initialised");
    return 0;
}

int COGENT_BIOSDK710_MATCH_TEMPLATE(unsigned char *Reference, unsigned char *Claimed, int ReferenceSize, int ClaimedSize, double *Score, unsigned char *Message)
{
    int larger = ReferenceSize > ClaimedSize ? ReferenceSize : ClaimedSize;
    int same = 0, i;
    for (i = 0; i < ReferenceSize && i < ClaimedSize; i++)
        same += Reference[i] == Claimed[i];
    *Score = larger > 0 ? 20000.0 * same / larger : 0;
    strcpy((char *)Message, "matched");
    return 0;
}
