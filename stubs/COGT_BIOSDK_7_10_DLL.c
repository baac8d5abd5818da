/* Stand-in for the template matcher, COGT_BIOSDK_7_10_DLL.dll: not a fingerprint matcher. It scores
 * two templates by the share of positions at which they hold the same byte, 20000 for the same
 * template. Only the two functions that src/FingerPrintAPI.cs calls are here. */

int COGENT_BIOSDK710_INIT_MATCH(unsigned char *DataPath, unsigned char *Password, int *Parameter, unsigned char *Message)
{
    return 0;
}

int COGENT_BIOSDK710_MATCH_TEMPLATE(unsigned char *Reference, unsigned char *Claimed, int ReferenceSize, int ClaimedSize, double *Score, unsigned char *Message)
{
    int larger = ReferenceSize > ClaimedSize ? ReferenceSize : ClaimedSize;
    int same = 0, i;
    for (i = 0; i < ReferenceSize && i < ClaimedSize; i++)
        same += Reference[i] == Claimed[i];
    *Score = larger > 0 ? 20000.0 * same / larger : 0;
    return 0;
}
