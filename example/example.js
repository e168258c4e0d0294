// The browser side of the example's classic HTML pages: only the functions those pages call.

// Called by each form's onsubmit: the page is being sent to the server.
function SubmitForm()
{
  ShowDelay();
}

// Shows that the server is working on a request.
function ShowDelay()
{
  document.body.style.cursor = "wait";
}

// Opens a document in a window of its own; false stops the link's own navigation.
function OpenDoc(url, name, features)
{
  window.open(url, name, features);
  return false;
}

// Called for a PDF the server queued to print (RenderPDFPrints): opens it in a window of its own,
// whose PDF viewer prints it; the pages, fit and dialog choices are left to that viewer.
function PrintPDF(file, msg, fromPage, toPage, fitToPaper, printDlg)
{
  OpenDoc(file, "", "");
}
