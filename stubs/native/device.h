/*
 * Stand-in devices: the shared folder every native stand-in reads and writes on each call.
 *
 * No card reader, card or meter is on the machine. The folder named by the environment variable
 * PRIROVIO_DEVICE holds the virtual reader and its card as plain files, so that separate stand-in
 * libraries see one card. Files shared by all stand-ins:
 *   reader  names of the PC/SC readers (text, one a line; the card is in the last); no file: no
 *           PC/SC reader
 *   atr     ATR of the card in that reader (hex text); no file: no card
 *   memory  the card's memory (raw bytes): a Mifare card block after block, 16 bytes each,
 *           sector trailers included; a memory card byte after byte
 *   uid     the card's serial number (hex text)
 * Each stand-in documents the further files it uses at its top.
 */
#ifndef PRIROVIO_DEVICE_H
#define PRIROVIO_DEVICE_H

/* Path of a file in the device folder (one buffer per thread); NULL when PRIROVIO_DEVICE is not set. */
const char *dev_path(const char *name);
int dev_exists(const char *name);
/* Whole file into buf; bytes read, or -1 when absent. */
int dev_read(const char *name, unsigned char *buf, int max);
/* Replaces the file; 0 on success. */
int dev_write(const char *name, const unsigned char *buf, int len);
/* First line, without its end of line; its length, or -1 when absent. */
int dev_text(const char *name, char *buf, int max);
/* Hex text (spaces allowed) as bytes; the count, or -1 when absent. */
int dev_hex(const char *name, unsigned char *buf, int max);
/* len bytes at offset, zeros past the end of the file; -1 when absent. */
int dev_mem_read(const char *name, long offset, unsigned char *buf, int len);
/* Writes len bytes at offset, growing the file; 0 on success. */
int dev_mem_write(const char *name, long offset, const unsigned char *buf, int len);

#endif
