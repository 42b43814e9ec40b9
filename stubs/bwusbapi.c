/* Stand-in for Bonwin's bwusbapi.dll, the driver of its USB card encoder (a device, which can't be had here).
   Built by make into libbwusbapi.so, which Mono loads for DllImport("bwusbapi.dll"). It keeps the card image
   that st_wrkeycard writes as the card on the encoder; st_rdkeycard reads it back, st_cancelkey blanks it
   (52, "Blank Card", when it is blank already). */
#include <ctype.h>
#include <string.h>

static char card[97];

int st_wrkeycard(int cardType, unsigned char *buff)
{
    int n = 0;
    while (n < 96 && isalnum(buff[n]))
    {
        card[n] = buff[n];
        n++;
    }
    card[n] = 0;
    return 0;
}

int st_rdkeycard(int cardType, unsigned char *buff)
{
    size_t n = strlen(card);
    if (n == 0)
    {
        return 3;
    }
    memcpy(buff, card, n < 94 ? n : 94);
    return 0;
}

int st_cancelkey(int cardType, int address)
{
    if (card[0] == 0)
    {
        return 52;
    }
    card[0] = 0;
    return 0;
}
