/* Stand-in for LevelLock.dll, the driver of Kale Kilit's USB card encoder (a device, which can't be had here).
   Built by make into libLevelLock.so, which Mono loads for DllImport("LevelLock.dll"). The lock system's
   registration (licence) code is never accepted: LV3_SetAuthCode always answers 36 (Unmatched Authorized Code).
   The card on the encoder keeps the room bytes and times (yyyyMMddHHmm, read back as yyyy-MM-dd HH:mm) that
   LV3_IssueGuestCard writes until it is blanked. */
#include <stdio.h>
#include <string.h>

static const char card_id[] = "0000001";
static int guest_card;
static unsigned char room[4];
static char start_time[32], end_time[32];

short LV3_InitializeSystem(short port)
{
    return 0;
}

short LV3_SetAuthCode(unsigned char *code, short workSector, short showSectorMain, short showExtSector1,
                      short showExtSector2, short pubDoorSector, short extendSector1, short extendSector2)
{
    return 36;
}

short LV3_ReadCardID(unsigned char *id)
{
    memcpy(id, card_id, 7);
    return 0;
}

short LV3_IssueGuestCard(unsigned char *roomPara, unsigned char *suite, short *pubDoor, unsigned char *option,
                         const char *startTime, const char *endTime, unsigned char *opPara, short extRoomAmt)
{
    memcpy(room, roomPara, 4);
    snprintf(start_time, sizeof start_time, "%.4s-%.2s-%.2s %.2s:%.2s", startTime, startTime + 4, startTime + 6, startTime + 8, startTime + 10);
    snprintf(end_time, sizeof end_time, "%.4s-%.2s-%.2s %.2s:%.2s", endTime, endTime + 4, endTime + 6, endTime + 8, endTime + 10);
    guest_card = 1;
    return 0;
}

short LV3_IssueBlankCard(void)
{
    guest_card = 0;
    return 0;
}

short LV3_BeepOk(void)
{
    return 0;
}

short LV3_ReadCardInfo(short lang, unsigned char *cardType, char *info)
{
    *cardType = guest_card;
    if (!guest_card)
    {
        strcpy(info, "Blank Card");
        return 0;
    }
    sprintf(info, "Area:%d\r\nBuilding:%d\r\nFloor:%d\r\nRoom:%d\r\nStart Time:%s\r\nEnd Time:%s\r\nOpen Kith Room Amount:0",
            room[0], room[1], room[2], room[3], start_time, end_time);
    return 0;
}
