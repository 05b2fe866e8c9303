' Lists the Acrobat Reader DC versions on Adobe's download server, newest first:
' "+OK", one version a line, then ".". An error goes to the error output.
Option Explicit
Dim http, re, matches, i
Set http = CreateObject("MSXML2.ServerXMLHTTP")
On Error Resume Next
http.Open "GET", "https://ardownload2.adobe.com/pub/adobe/reader/win/AcrobatDC/", False
http.Send
If Err.Number <> 0 Then
    WScript.StdErr.WriteLine Err.Description
    WScript.Quit 1
End If
On Error GoTo 0
If http.Status <> 200 Then
    WScript.StdErr.WriteLine "HTTP " & http.Status
    WScript.Quit 1
End If
Set re = New RegExp
re.Global = True
re.Pattern = "href=""([0-9]+)/"""
' The listing is sorted by name, so the newest version comes last.
Set matches = re.Execute(http.ResponseText)
WScript.StdOut.WriteLine "+OK"
For i = matches.Count - 1 To 0 Step -1
    WScript.StdOut.WriteLine matches(i).SubMatches(0)
Next
WScript.StdOut.WriteLine "."
