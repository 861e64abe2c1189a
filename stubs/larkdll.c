/*
 * Stand-in for larkdll.dll, the serial door-lock card encoder's library, for running
 * bridavia without the device. Written from bridavia's callers (ClsDeviceLr, ClsLogic,
 * frmLrLock, frmReg). The card is the text in the card file (cardfile.h): card id (2),
 * lock state (2), room (6), start yyyyMMddHHmm (12), end (12), serial (6), joined by
 * commas. A blank card is an empty file.
 * Build: gcc -shared -fPIC -o larkdll.dll larkdll.c
 */
#include "cardfile.h"

static int port_open = 0;

/* Appends value padded with leading '0' or cut to width, then a comma unless last. */
static char *put_field(char *to, const char *value, size_t width, int last)
{
    size_t length = value ? strlen(value) : 0;
    if (length >= width)
    {
        memcpy(to, value, width);
    }
    else
    {
        memset(to, '0', width - length);
        memcpy(to + width - length, value, length);
    }
    to += width;
    if (!last)
    {
        *to++ = ',';
    }
    *to = '\0';
    return to;
}

static int has_card(char *card, size_t size)
{
    return port_open && card_read(card, size) > 0;
}

int opencomm(int com)
{
    port_open = 1;
    return 0;
}

int closecomm(void)
{
    if (!port_open)
    {
        return 1;
    }
    port_open = 0;
    return 0;
}

/* 0 written, 2 no port open, 3 room or a time empty, 169 no card on the reader. */
int makecard(const char *room, const char *begin, const char *end, const char *state,
    const char *card_id, const char *serial, const char *reg_serial)
{
    char card[64];
    char *to = card;
    if (!port_open)
    {
        return 2;
    }
    if (!room || !*room || !begin || !*begin || !end || !*end)
    {
        return 3;
    }
    if (card_read(card, sizeof card) < 0)
    {
        return 169;
    }
    to = put_field(to, card_id, 2, 0);
    to = put_field(to, state, 2, 0);
    to = put_field(to, room, 6, 0);
    to = put_field(to, begin, 12, 0);
    to = put_field(to, end, 12, 0);
    put_field(to, serial, 6, 1);
    return card_write(card) == 0 ? 0 : 169;
}

int readcard(unsigned char *buffer, const char *reg_serial)
{
    char card[64];
    if (!has_card(card, sizeof card))
    {
        return 1;
    }
    strcpy((char *)buffer, card);
    return 0;
}

int deletecard(const char *reg_serial)
{
    char card[64];
    if (!has_card(card, sizeof card))
    {
        return 1;
    }
    return card_write("") == 0 ? 0 : 1;
}
