/*
 * Stand-in for proRFL.dll, the USB door-lock card encoder's library, for running bridavia
 * without the device. Written from bridavia's callers (ClsDeviceProUsb, ClsLogic, frmMain).
 * The card is a 50-character text in the card file (cardfile.h):
 *   0 type digit ('6' guest, '4' limit), 1-7 '0', 8-13 hotel id (2 hex of id / 65536,
 *   4 hex of id % 65536), 14-23 end time yyMMddHHmm, 24-31 lock number, 32-41 start time
 *   yyMMddHHmm, 42-49 FFFFFFFF. A blank card is 50 'F'.
 * Build: gcc -shared -fPIC -o proRFL.dll proRFL.c
 */
#include "cardfile.h"
#include <ctype.h>

#define CARD_LENGTH 50

/* The 6 hex digits of a hotel id, as they stand at 8-13 of the card. */
static void put_hotel(char *to, int hotel_id)
{
    char hotel[16];
    snprintf(hotel, sizeof hotel, "%02X%04X", (unsigned)hotel_id / 65536 % 256, (unsigned)hotel_id % 65536);
    memcpy(to, hotel, 6);
}

/* A card text is 50 upper-case hex digits. */
static int is_card(const unsigned char *data)
{
    int i;
    for (i = 0; i < CARD_LENGTH; i++)
    {
        if (!isxdigit(data[i]) || islower(data[i]))
        {
            return 0;
        }
    }
    return 1;
}

/* Writes the card to the reader and hands it back in out. */
static int store(const char *card, unsigned char *out)
{
    if (card_write(card) != 0)
    {
        return 1;
    }
    memcpy(out, card, CARD_LENGTH + 1);
    return 0;
}

int Buzzer(unsigned char type, int time)
{
    return 0;
}

int GetDLLVersion(unsigned char *version)
{
    strcpy((char *)version, "stub 1.0");
    return 0;
}

int initializeUSB(unsigned char device)
{
    return 0;
}

int CloseUSB(unsigned char device)
{
    return 0;
}

int ReadCard(unsigned char device, unsigned char *data)
{
    char card[128];
    if (card_read(card, sizeof card) < 0)
    {
        return 1;
    }
    strcpy((char *)data, card);
    return 0;
}

int GuestCard(int device, int hotel_id, int a, int b, int c, int d,
    const unsigned char *begin, const unsigned char *end, const unsigned char *lock_no, unsigned char *out)
{
    char card[128];
    char lock[9] = "";
    int length = 0;
    if (card_read(card, sizeof card) < 0)
    {
        return 1;
    }
    /* The lock number comes without a terminator: take up to 8 letters or digits. */
    while (length < 8 && isalnum(lock_no[length]))
    {
        lock[length] = lock_no[length];
        length++;
    }
    lock[length] = '\0';
    memset(card, 'F', CARD_LENGTH);
    card[CARD_LENGTH] = '\0';
    memcpy(card, "60000000", 8);
    put_hotel(card + 8, hotel_id);
    memcpy(card + 14, end, 10);
    memset(card + 24, '0', 8 - length);
    memcpy(card + 32 - length, lock, length);
    memcpy(card + 32, begin, 10);
    return store(card, out);
}

int CardErase(int device, const unsigned char *data, unsigned char *out)
{
    char card[128];
    if (card_read(card, sizeof card) < 0)
    {
        return 1;
    }
    memset(card, 'F', CARD_LENGTH);
    card[CARD_LENGTH] = '\0';
    return store(card, out);
}

int LimitCard(int device, int hotel_id, const unsigned char *data, int zero,
    const unsigned char *time, const unsigned char *card_type, unsigned char *out)
{
    char card[128];
    if (card_read(card, sizeof card) < CARD_LENGTH)
    {
        return 1;
    }
    card[CARD_LENGTH] = '\0';
    memcpy(card, "40000000", 8);
    put_hotel(card + 8, hotel_id);
    memcpy(card + 14, time, 10);
    return store(card, out);
}

int GetCardTypeByCardDataStr(const unsigned char *data, unsigned char *out)
{
    if (!is_card(data))
    {
        return 1;
    }
    out[0] = data[0];
    return 0;
}

/* 0 and the field copied to out, or 1 no card text, 2 another hotel's card, 3 not a guest card. */
static int guest_field(int hotel_id, const unsigned char *data, unsigned char *out, int start, int length)
{
    char hotel[6];
    if (!is_card(data))
    {
        return 1;
    }
    put_hotel(hotel, hotel_id);
    if (memcmp(hotel, data + 8, 6) != 0)
    {
        return 2;
    }
    if (data[0] != '6')
    {
        return 3;
    }
    memcpy(out, data + start, length);
    out[length] = '\0';
    return 0;
}

int GetGuestLockNoByCardDataStr(int hotel_id, const unsigned char *data, unsigned char *out)
{
    return guest_field(hotel_id, data, out, 24, 8);
}

int GetGuestETimeByCardDataStr(int hotel_id, const unsigned char *data, unsigned char *out)
{
    return guest_field(hotel_id, data, out, 14, 10);
}
