/* Stand-in for the header library SpeechExecSpcapi: reads and writes the DPM2 header image that a
 * DSS or DS2 file holds at offset 512 (512 bytes, the start of Dpm2Header). Windows paths are taken
 * with '\' as the separator. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define HEADER_IMAGE_OFFSET 512
#define HEADER_IMAGE_SIZE 512
#define OTHER_SIZE 30

typedef struct
{
	uint32_t dwSize;
	uint32_t dwLicenseeId;
	uint8_t szAuthorId[16];
	uint32_t dwJobNumber;
	uint8_t bDictation;
	uint8_t bEOL;
	int8_t szDictationStartDate[6];
	int8_t szDictationStartTime[6];
	int8_t szDictationEndDate[6];
	int8_t szDictationEndTime[6];
	int8_t szLengthOfDictation[6];
	uint8_t bPriorityLevel;
	uint16_t wHeader2VersionID;
	uint16_t wUSBProductID;
	int8_t szMACAddress[8];
	int8_t szFirmwareVersion[4];
	uint16_t wCompressionMode;
	uint32_t dwExactLengthOfDictation;
	int8_t szDownloadDate[6];
	int8_t szDownloadTime[6];
	uint8_t szStrings[13][OTHER_SIZE];
	int8_t szTemp[300];
} Dpm2Header;

/* Opens a DSS or DS2 file of at least 1024 bytes, positioned at the header image; NULL otherwise. */
static FILE *OpenDpm2File(const char *fileName, const char *mode)
{
	char path[4096];
	unsigned char start[4];
	size_t i;
	FILE *file;

	if (fileName == NULL || strlen(fileName) >= sizeof(path)) return NULL;
	for (i = 0; fileName[i] != '\0'; i++) path[i] = fileName[i] == '\\' ? '/' : fileName[i];
	path[i] = '\0';

	file = fopen(path, mode);
	if (file == NULL) return NULL;
	if (fread(start, 1, 4, file) != 4
		|| (memcmp(start + 1, "dss", 3) != 0 && memcmp(start + 1, "ds2", 3) != 0)
		|| fseek(file, 0, SEEK_END) != 0 || ftell(file) < HEADER_IMAGE_OFFSET + HEADER_IMAGE_SIZE
		|| fseek(file, HEADER_IMAGE_OFFSET, SEEK_SET) != 0)
	{
		fclose(file);
		return NULL;
	}
	return file;
}

int SMSPCReadDPM2Header(const char *szDPM2FileName, Dpm2Header *pDPM2Header)
{
	FILE *file = OpenDpm2File(szDPM2FileName, "rb");
	size_t read;

	if (file == NULL) return 1;
	read = fread(pDPM2Header, 1, HEADER_IMAGE_SIZE, file);
	fclose(file);
	return read == HEADER_IMAGE_SIZE ? 0 : 1;
}

int SMSPCWriteDPM2Header(const char *szDPM2FileName, Dpm2Header *pDPM2Header)
{
	FILE *file = OpenDpm2File(szDPM2FileName, "r+b");
	size_t written;

	if (file == NULL) return 1;
	written = fwrite(pDPM2Header, 1, HEADER_IMAGE_SIZE, file);
	return fclose(file) == 0 && written == HEADER_IMAGE_SIZE ? 0 : 1;
}
