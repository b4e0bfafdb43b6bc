// Shows each payload that WebCommunicator hands the page, decoded from base64.
function callWeb(payload) {
    const bytes = Uint8Array.from(atob(payload), c => c.charCodeAt(0));
    document.getElementById("payload").textContent = new TextDecoder().decode(bytes);
}
