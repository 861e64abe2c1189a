/*
 * Stand-in helper shared by the two encoder stand-ins (proRFL.c, larkdll.c): the card on
 * the reader is the text file named by CARD_FILE, or card.txt in the working directory.
 * No file means no card on the reader.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static const char *card_path(void)
{
    const char *path = getenv("CARD_FILE");
    return path && *path ? path : "card.txt";
}

/* Reads the card text into text (size bytes at least 2); -1 when no card is on the reader. */
static int card_read(char *text, size_t size)
{
    FILE *file = fopen(card_path(), "rb");
    size_t length;
    if (!file)
    {
        return -1;
    }
    length = fread(text, 1, size - 1, file);
    fclose(file);
    while (length > 0 && (text[length - 1] == '\n' || text[length - 1] == '\r'))
    {
        length--;
    }
    text[length] = '\0';
    return (int)length;
}

static int card_write(const char *text)
{
    FILE *file = fopen(card_path(), "wb");
    if (!file)
    {
        return -1;
    }
    fputs(text, file);
    fclose(file);
    return 0;
}
